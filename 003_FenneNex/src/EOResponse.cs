/*
 * Carries an integer status and a string content body as plain get/set properties with no checks.
 */
namespace FenneNex
{
    public class EOResponse
    {
        private int _status;
        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }
        private string _content;
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }
    }
}
