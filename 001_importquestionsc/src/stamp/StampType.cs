/*
 * Two stamp scopes: Global is 0 and is the default value.
 */
using System;

namespace import_questions_c.stamp
{
    public enum StampType
    {
        Global,
        Single
    }
}
