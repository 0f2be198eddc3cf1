#region Using Directives


#endregion

namespace TORTEZA.ADExchangeManager
{
    /// <summary>
    /// This class defines the constant values which will be used in Search, Filters etc.
    /// </summary>
    internal static class Constants
    {
        #region UserProperties

        /// <summary>
        /// This class defines  values of properties of user.
        /// </summary>
        public class UserProperties
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public UserProperties()
            {
            }
        }

        #endregion

        #region CustomAttributesDataType
        public class CustomAttributesDataType
        {
            /// <summary>
            ///  Default Constructor
            /// </summary>
            public CustomAttributesDataType()
            {
            }
        }

        #endregion

        #region CustomAttributeProperties
        /// <summary>
        /// This class defines  values of properties of user.
        /// </summary>
        public class CustomAttributeProperties
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public CustomAttributeProperties()
            {
            }
        }

        #endregion

        #region General

        /// <summary>
        /// This class defines the various values that can be the values of properties used throughout code.
        /// </summary>
        public class General
        {
            /// <summary>
            ///  Default Constructor
            /// </summary>
            public General()
            {
            }
        }

        #endregion

        #region Schema

        /// <summary>
        /// This class defines the constant values which will be used in Directory schema related activities.
        /// </summary>
        public class Schema
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public Schema()
            {
            }
        }

        #endregion

        #region LDAP

        /// <summary>
        /// This class defines the constant values which will be used in LDAP related activities.
        /// </summary>
        public class LDAP
        {
            /// <summary>
            /// Default Constructor
            /// </summary>
            public LDAP()
            {
            }
        }

        #endregion
    }
}
