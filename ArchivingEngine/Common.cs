using System.ComponentModel;

namespace PrinoVex.Archiving.Engine
{
    /// <summary>
    /// Indicates where the wildcard is placed around a value
    /// </summary>
    public enum Like_Placeholder
    {
        NONE,
        START,
        END,
        BOTH
    }

    /// <summary>
    /// Indicates how conditions are combined
    /// </summary>
    public enum Logical_Operator
    {
        AND,
        OR
    }

    /// <summary>
    /// Indicates which operator is to be used when comparing values
    /// </summary>
    public enum Operator
    {
        [Description("=")]
        EQUALTO,
        [Description("LIKE")]
        LIKE,
        [Description(">")]
        GREATERTHAN,
        [Description("<")]
        LESSTHAN,
        [Description("<>")]
        NOTEQUALTO,
        [Description(">=")]
        GREATERTHANEQUALTO,
        [Description("<=")]
        LESSTHANEQUALTO
    }
}
