namespace SysLicensGeneration
{
    public static class SysLicenseUtil
    {
        private static LicenseDetails objLiceDetail = new LicenseDetails ( );

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static LicenseStatus GetLicenseStatus () => objLiceDetail.IsFullVersion ( );

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static System.DateTime GetActivationDate () => objLiceDetail.GetProductInstalledDate ( );

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static int GetRemainingDays () => objLiceDetail.GetRemainingDayForExpiration ( );

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static string GetProductName () => objLiceDetail.GetProductName ( );
    }
}
