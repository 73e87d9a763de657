/*
 * Checks that the live-class code reads a room's service type from a platform started by
 * Platform.Start, and that the factory picks a class by that type. The first test registers two
 * rooms over HTTP, reads their types back and stops the platform in finally even when an assert
 * fails; the second calls only the factory, each time with a null first argument.
 */
using FenneNex;
using FenneNex.live;
using Xunit;

namespace Tests.client
{
    public class LiveClassTests
    {
        // Entering a class asks the platform for the room's service type: none yet (-1, the
        // teacher opens one), 0 for the web conference, 1 for the native live SDK.
        [Fact]
        public void ServiceTypeOfTheRoomIsReadFromThePlatform()
        {
            string url;
            var platform = Platform.Start(out url);
            try
            {
                var eoBrowser = new EOBrowser();

                // Room 12340 has not been registered yet, so the platform has no type for it and
                // the call gives -1.
                Assert.Equal(-1, RoomManagerService.getServiceType(eoBrowser, "12340", url));

                Assert.Equal(201, eoBrowser.Post(url + "/mstliveclassroom/room/mng", "{\"roomId\":12340,\"serviceType\":0}").Status);
                Assert.Equal(201, eoBrowser.Post(url + "/mstliveclassroom/room/mng", "{\"roomId\":12341,\"serviceType\":1}").Status);
                // definition is set to 0 first so that the check below shows a getServiceType call
                // changed it to 1.
                RoomManagerService.definition = 0;
                Assert.Equal(0, RoomManagerService.getServiceType(eoBrowser, "12340", url));
                Assert.Equal(1, RoomManagerService.getServiceType(eoBrowser, "12341", url));
                Assert.Equal(1, RoomManagerService.definition);
                // serviceTime must end up above 1600000000, so one of the reads set it.
                Assert.True(RoomManagerService.serviceTime > 1600000000);
            }
            finally
            {
                platform.Stop();
            }
        }

        // The service type picks each level's half: 1 the native SDK (Tc), 0 the web conference
        // (Zj); any other type has none.
        [Fact]
        public void ServiceTypePicksTheTcOrZjClasses()
        {
            Assert.IsType<BaseTcLiveClass>(LiveClassFactory.createBaseDelegateLiveClass(null, 1));
            Assert.IsType<BaseZjLiveClass>(LiveClassFactory.createBaseDelegateLiveClass(null, 0));
            // Type 2 is neither 0 nor 1, so the factory returns null instead of throwing.
            Assert.Null(LiveClassFactory.createBaseDelegateLiveClass(null, 2));
            Assert.IsType<CommonLiveTcClass>(LiveClassFactory.createCommonLiveClass(null, 1));
            Assert.IsType<CommonLiveZjClass>(LiveClassFactory.createCommonLiveClass(null, 0));
            Assert.IsType<TeacherTcLiveClass>(LiveClassFactory.createTeacherDelegateLiveClass(null, 1));
            Assert.IsType<StudentZjLiveClass>(LiveClassFactory.createStudentDelegateLiveClass(null, 0));
            Assert.IsType<OvoTeacherTcLiveClass>(LiveClassFactory.createOvoTeacherDelegateClass(null, 1));
            Assert.IsType<SmallStudentZjLiveClass>(LiveClassFactory.createSmallStudentDelegateClass(null, 0));
            Assert.IsType<LargeTeacherTcLiveClass>(LiveClassFactory.createLargeTeacherDelegateClass(null, 1));
        }
    }
}
