/*
 * Describes one condition as a field name, a comparison operator and a value to compare against.
 */
namespace PrinoVex.Archiving.Engine
{
    public struct Filter
    {
        public string FieldName;
        public Operator Operator;
        public object Value;
        public Filter(string p_FieldName, Operator p_Operator, object p_Value)
        {
            FieldName = p_FieldName;
            Operator = p_Operator;
            Value = p_Value;
        }

        /// <summary>
        /// Shorthand for equality conditions: Filter("Id", 5) builds the same value as Filter("Id",
        /// Operator.EQUALTO, 5).
        /// </summary>
        public Filter(string p_FieldName, object p_Value)
        {
            FieldName = p_FieldName;
            Value = p_Value;
            Operator = Operator.EQUALTO;
        }
    }
}
