/*
 * Turns failure reports into retry requests on the owning LiveClass. process maps named business
 * or SDK steps to RetryStatus values. processSdkError maps numeric SDK error codes to retry codes
 * and network status changes. Both methods only forward to preRetry or set networkStatus, and
 * inputs that match nothing are ignored.
 */
namespace FenneNex.live
{
    public class ExceptService
    {
        private LiveClass liveClass;

        //构造函数
        public ExceptService(LiveClass _liveClass){
            this.liveClass = _liveClass;
        }

        //异常处理
        public void process(string type) {

            //登录业务后台
            if(type=="BussinessLogin"){
                // A business login failure is handled on its own. Every other type goes to the
                // separate checks below, each of which maps a group of names to one retry status.
                this.liveClass.preRetry((int)RetryStatus.retryLogin);
            }
            else
            {
                //登录结果
                if (type == "SdkLogin")
                {
                    this.liveClass.preRetry((int)RetryStatus.retryLiveLogin);
                }

                //通知业务后台创建课程
                if (type == "BusinessCreateRoomn" || type == "BusinessReportRoomMemid" || type == "BusinessReportRoom")
                {
                    this.liveClass.preRetry((int)RetryStatus.retryCreate);
                }

                //教室初始化失败
                if (type == "SdkCreateRoom" || type == "SdkJoinRoom")
                {
                    this.liveClass.preRetry((int)RetryStatus.retryLiveError);
                }
            }

        }

        /// <summary>
        /// Each code is tested separately, so at most one branch matches and unknown codes do
        /// nothing. Some branches pass literal retry codes to preRetry instead of RetryStatus
        /// members.
        /// </summary>
        public void processSdkError(int code){

            // netWork -1,未连接  0- disconnect, 1- 连接ing, 2-connected, 3-重连

            // 网络断线
            if (code == -10000)
            {
                // preRetry runs while networkStatus still holds its previous value, because the
                // status is set only afterwards.
                this.liveClass.preRetry((int)RetryStatus.retryNetError);

                this.liveClass.networkStatus = -1;  //未连接
            }

            // 音频超时
            if (code == -3301 || code == -3308 || code == -100013)
            {
                this.liveClass.preRetry(101);   // 可能无 麦克风权限问题
            }

            //-1301,-1316 摄像头打开失败，也返回这个数值
            if (code == -1301 || code == -1316)
            {
                this.liveClass.preRetry(102);
            }

            //推流超时
            if (code == -1302 || code == -1319)
            {
                this.liveClass.preRetry(103);
            }

            // 推流超时30s
            if (code == 104)
            {
                this.liveClass.preRetry((int)RetryStatus.push30);   
            }

            //服务端推流超时60000
            if (code == 105)
            {
                this.liveClass.preRetry((int)RetryStatus.pushCDN);       
            }

            // Codes 10000 and 10001 both set networkStatus to 0 and request no retry.
            if (code == 10000)
            {
                this.liveClass.networkStatus = 0;
            }

            if (code == 10001)
            {
                this.liveClass.networkStatus = 0;
            }
        }
    
    }
}
