/*
 * Declares the contract for a push-stream backend and a front class that owns one backend and
 * forwards each call to it. The front class builds MixStreamZJAliService in its constructor, so
 * its startPushStream, destroy and checkCutoff calls all go to that class.
 */
using System.Collections.Generic;
using Aliyun.OSS;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace FenneNex.live
{
    public abstract class MixStreamZJAbsService {


        public abstract void startPushStream();

        public abstract void destroy();
        public abstract void checkCutoff(int recordingStatus);

        /// <summary>
        /// The base constructor stores nothing, so each subclass keeps its own reference to the
        /// class.
        /// </summary>
        public MixStreamZJAbsService(LiveClass _liveClass) {


        }
      


    }

    public class MixStreamZJService
    {


        System.Timers.Timer mixStreamRecordCheckTimer;

        LiveClass liveClass;

        private static int currentType = 0;

        private MixStreamZJAbsService mixStreamZJAbsService;

        public List<string> studentList = new List<string>();

        int mixFlag = 1;
        int mixRecordFlag = 0;
        string videoName = "";

        public MixStreamZJService(LiveClass _liveClass)
        {

            this.liveClass = _liveClass;
            // The backend is chosen here, once, when the front class is built.
            mixStreamZJAbsService = new MixStreamZJAliService(this.liveClass);
        }

        public void startPushStream() {

            mixStreamZJAbsService.startPushStream();
        }


        public void destroy() {
            mixStreamZJAbsService.destroy();


        }

        public void checkCutoff(int recordingStatus) {
            mixStreamZJAbsService.checkCutoff(recordingStatus);
        }



    }

}
