/*
 * Value type made only of public fields, so each assigned copy is separate and editing one copy
 * leaves the stored original unchanged.
 */
using System;

namespace NorreLix
{
    public struct TMWhereClauseComponent
    {
        public Int32 ComponentID;

        public String Type;
        public String Text;
        public Int32 From;
        public Int32 To;
        public Int32 Length;

        public Boolean Complex;

        public Int32 ParentID;
    }
}
