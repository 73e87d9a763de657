/*
 * Nineteen event kinds, numbered 0 to 18 in declaration order: the Global and Single add, clean
 * and remove events come first, then custom, cutting, auto-identification and settings events.
 */
namespace import_questions_c.window_action
{
    public enum ActionEventType
    {
        Global_Question_Stem_Add,

        Global_Answer_Add,

        Global_Explanations_Add,

        Single_Question_Stem_Add,

        Single_Question_Stem_Clean,

        Single_Answer_Add,

        Single_Answer_Clean,

        Single_Explanations_Add,

        Single_Explanations_Clean,

        Single_Question_Remove,

        Custom_Question_Add,

        Cutting_Word_Finish,

        Auto_Identification_Start,

        Auto_Identification_Finish,

        Obtain_Questions_Parmas,

        Exception_Event_Notify,

        Obtain_Multi_Setting_Data,

        Save_Multi_Setting_Data,

        /// <summary>
        /// As the last member it has value 18, and inserting a member above it shifts every later
        /// number.
        /// </summary>
        Delete_Auto_Identification_Reulst
    }
}
