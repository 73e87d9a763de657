/*
 * Defines the messages exchanged with the embedded H5 page. ActionEventResult is serialized to
 * JSON as a type name plus parameters. ActionEventVO is built from a JavaScript call through an
 * explicit cast, which reads the call's first argument as a JSON string and fills the public
 * fields by name. The cast also base64-decodes dfsUrl when present and logs the input with the
 * password masked.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using import_questions_c.stamp;
using import_questions_c.util;
using NLog;
using EO.WebBrowser;
using System.Text.RegularExpressions;

namespace import_questions_c.window_action
{
    /// <summary>
    /// With OptIn only the two [JsonProperty] private fields are written, as "type" and "_params",
    /// and StringEnumConverter writes the enum member's name instead of its number.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionEventResult
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        private ActionEventType type;
        [JsonProperty]
        private object _params;

        public ActionEventResult(ActionEventType type, object _params)
        {
            this.type = type;
            this._params = _params;
        }
    }
    public class ActionEventVO
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// h5传送的信息处理，将json串反序列化为对象
        /// </summary>
        /// <returns>ActionEventVO对象</returns>
        public static explicit operator ActionEventVO(JSExtInvokeArgs _event)
        {
            ActionEventVO actionEventVO = null;
            // Any failure, such as a non-string first argument or invalid JSON, is logged and the
            // cast yields null, so callers must check the result.
            try
            {
                object[] objArr = _event.Arguments;
                String jsonStr = (String)objArr[0];
                actionEventVO = JsonHelper.DeserializeJsonToObject<ActionEventVO>(jsonStr);
                if (actionEventVO.dfsUrl != null && !"".Equals(actionEventVO.dfsUrl))
                {
                    actionEventVO.dfsUrl = Base64Helper.Base64Decode(actionEventVO.dfsUrl);
                }
                logger.Info(Regex.Replace(jsonStr, @"""password""\s*:\s*""(?:[^""\\]|\\.)*""", "\"password\":\"***\""));
            }
            catch (Exception ex)
            {
                logger.Info(ex);
            }
            return actionEventVO;
        }
        public string username;
        public string password;
        public string isIxretorYonghu;
        public string isSyberioYonghu;
        public string questionId;
        public string dfsUrl;
        public int eduSysId;
        public int subjectId;
        public int paperId;
        public int creatorId;
        public int ownerId;
        public int ownerType;
        public int paperQuestionId;
        public int questionBankId;
        public bool isMultipleChoice;
        public int questionBankQuestionId;
        public int onlineschoolId;
        public int exerciseId;
        public int courseType;
        public int classtimeId;
        public int paperType;
        public int courseId;
        public int amount;
        public StampType stampType;
        public TargetType targetType;
        /// <summary>
        /// 题目上传来源
        /// </summary>
        public String source;
        public String action;
        public string external;
        /// <summary>
        /// Newtonsoft runs this initializer before filling fields, so JSON without subjectType
        /// keeps Default.
        /// </summary>
        public SubjectType subjectType = SubjectType.Default;
    }
}
