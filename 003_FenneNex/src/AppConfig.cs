/*
 * Exposes the application's appSettings entries as read-only string properties. The private
 * constructor captures ConfigurationManager.AppSettings once into the public appSettings field.
 * Each getter then looks up one fixed key in that collection on every read. Values come back
 * exactly as stored, with no parsing, defaults or validation, so callers receive null for a key
 * the config does not define. The Export attribute lets other parts import one shared accessor
 * rather than build their own.
 */
using System;
using System.Configuration;

namespace FenneNex
{
    /// <summary>
    /// Marks the class as a MEF export so consumers get it through an Import; because the
    /// constructor is private, code outside the class cannot create it with new.
    /// </summary>
    [System.ComponentModel.Composition.Export]
    public class AppConfig
    {
        /// <summary>
        /// Holds the collection captured at construction and is read by every getter below;
        /// reassigning it from outside changes what all properties return.
        /// </summary>
        public System.Collections.Specialized.NameValueCollection appSettings;
        private AppConfig()
        {
            // AppSettings reflects the appSettings section of the application's configuration
            // file.
            appSettings = ConfigurationManager.AppSettings;
        }

        public string HomeUrl
        {
            get
            {
                // The NameValueCollection indexer yields null for a missing key, so callers must
                // handle null rather than expect an empty string.
                return  appSettings["HomeUrl"];
            }
        }
        public string StuHomeUrl
        {
            get
            {
                return appSettings["StuHomeUrl"];
            }
        }
        public string EduSchoolLiveUrl
        {
            get
            {
                return appSettings["EduSchoolLiveUrl"];
            }
        }
        public string YhptUrl
        {
            get
            {
                return appSettings["YhptUrl"];
            }
        }
       
        public string Env
        {
            get
            {
                return appSettings["Env"];
            }
        }
        public string AuthUrl
        {
            get
            {
                return appSettings["AuthUrl"];
            }
        }
        public string OAuthUrl
        {
            get
            {
                return appSettings["OAuthUrl"];
            }
        }
        public string WenshanOAuthUrl
        {
            get
            {
                return appSettings["WenshanOAuthUrl"];


            }
        }
        public string UserInfoUrl
        {
            get
            {
                return appSettings["UserInfoUrl"];
            }
        }
        public string Version
        {
            get
            {
                return appSettings["Version"];
            }
        }
        public string UpdateVersionFileUrl
        {
            get
            {
                // The key text here starts with a lowercase letter, unlike the property name, so
                // the config entry must be matched against this exact spelling.
                return appSettings["updateVersionFileUrl"];
            }
        }
       
        public string DefaultDownloadDir
        {
            get
            {
                // Returned as raw text; any path expansion, trimming or directory creation is left
                // to the caller.
                return appSettings["DefaultDownloadDir"];
            }
        }
        public string ZBKCIUrl
        {
            get
            {
                return appSettings["ZBKCIUrl"];
            }
        }
        public string YvyUrl
        {
            get
            {
                return appSettings["YvyUrl"];
            }
        }
        public string ZbxsUrl
        {
            get
            {
                return appSettings["ZbxsUrl"];
            }
        }
        public string ZBfwUrl
        {
            get
            {
                return appSettings["ZBfwUrl"];
            }
        }
        public string ZBfwRecordUrl
        {
            get
            {
                return appSettings["ZBfwRecordUrl"];
            }
        }
        public string WXryglUrl
        {
            get
            {
                return appSettings["WXryglUrl"];
            }
        }
        public string OssUrl
        {
            get
            {
                return appSettings["OssUrl"];
            }
        }
        public string TkstglUrl
        {
            get
            {
                return appSettings["TkstglUrl"];
            }
        }
        public string TkVstoUrl
        {
            get
            {
                return appSettings["TkVstoUrl"];
            }
        }
        public string OssDownloadDomain
        {
            get
            {
                return appSettings["OssDownloadDomain"];
            }
        }


        public string CssFontFilePath
        {
            get
            {
                return appSettings["CssFontFilePath"];
            }
        }
        public string DpMstUrl
        {
            get
            {
                return appSettings["DpMstUrl"];
            }
        }
        public string ZjysHyglUrl
        {
            get
            {
                return appSettings["ZjysHyglUrl"];


            }
        }
        public string ZjysMcuHost
        {
            get
            {
                return appSettings["ZjysMcuHost"];
            }
        }
        public string XlglUrl
        {
            get
            {
                return appSettings["XlglUrl"];
            }
        }
        public string ZjPushStreamVHost
        {
            get
            {
                return appSettings["ZjPushStreamVHost"];
            }
        }
        public string ZjPushStreamKey
        {
            get
            {
                // Like every getter here, this reads the collection on each access and keeps no
                // value of its own.
                return appSettings["ZjPushStreamKey"];
            }
        }
        public string ZjPushStreamBucket
        {
            get
            {
                return appSettings["ZjPushStreamBucket"];
            }
        }
    }
}
