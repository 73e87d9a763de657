/*
 * Plain data holder for a student's ID, name and nickname plus a reference to a Class.
 */
namespace import_questions_c.util
{
    public class Student
    {
        private int iD;

        public int ID
        {
            get { return iD; }
            set { iD = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string nickName;

        public string NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }

        /// <summary>
        /// Holds a Class reference, which stays null until assigned; the setter stores it as given.
        /// </summary>
        private Class _Class;
        public Class Class
        {
            get { return _Class; }
            set { _Class = value; }
        }
    }
}
