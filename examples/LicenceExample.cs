/*
 * Makes a demo licence from the product and day count, writing into the given folder. The
 * intermediate XML is encrypted, turned into a licence file that is encrypted in turn, and then
 * deleted. The exit code is 0 only if the licence file exists.
 */
using System;
using System.IO;
using SysLicensGeneration;

namespace Examples
{
    /// <summary>
    /// The vendor makes a demo licence with the licence library's generator calls.
    /// </summary>
    internal static class LicenceExample
    {
        internal static int MakeDemo(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: Examples.exe demo-licence <product> <days> <folder>");
                return 1;
            }
            string folder = Path.GetFullPath(args[3]);
            CreateXML objCreate = new CreateXML();
            string xml = objCreate.GenerateXMlData(args[1], args[2], "1.0", folder);
            SecurityManager objSecurity = new SecurityManager();
            objSecurity.EncryptXMLFile(xml);
            string lic = objSecurity.EncryptLicensFile(objCreate.GenerateLicense(xml, folder, args[1]));
            // The XML is deleted only after GenerateLicense has read it.
            File.Delete(xml);
            Console.WriteLine(lic);
            return File.Exists(lic) ? 0 : 1;
        }
    }
}
