namespace SysLicensGeneration
{
    public class CustomAttributes
    {
        string m_ClassName = "CustomAttributes";

        private string m_strResultPath = null;

        private string XmlPath
        {
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get => m_strResultPath;
            [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            set => m_strResultPath = value;
        }

        private HDDSerialNumber f_HDDSerialNumber = new HDDSerialNumber();

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public bool SetValue (string p_key, string p_value)
        {
            bool flag = false;
            string[] files = null;
            SecurityManager objSecurityManager = null;
            string m_strDestFile = null;

            try
            {
                string m_strAppPath = System.IO.Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly ( ).Location);

                files = System.IO.Directory.GetFiles (m_strAppPath, "*.prop",
                    System.IO.SearchOption.TopDirectoryOnly);

                if (files.Length > 1)
                    return (flag);

                else if (files.Length == 0)
                {
                    m_strResultPath = m_strAppPath;
                    objSecurityManager = new SecurityManager ( );

                    System.Xml.XmlDocument objDoc = new System.Xml.XmlDocument ( );

                    // create XML parameter file
                    System.Xml.XmlNode objappSettingNode = objDoc.CreateElement ("appSettings");

                    objDoc.AppendChild (objappSettingNode);

                    if (null != objappSettingNode)
                    {
                        System.Xml.XmlElement elem = objDoc.CreateElement ("add");

                        elem.SetAttribute ("key", p_key);

                        elem.SetAttribute ("value", p_value);

                        objappSettingNode.AppendChild (elem);
                    }

                    if (null != objappSettingNode)
                    {
                        string M_IDKey = "M_ID";
                        string M_IDValue = f_HDDSerialNumber.getSerialNumber ( );

                        System.Xml.XmlElement elem = objDoc.CreateElement ("add");

                        elem.SetAttribute ("key", M_IDKey);

                        elem.SetAttribute ("value", M_IDValue);

                        objappSettingNode.AppendChild (elem);
                    }

                    m_strResultPath = m_strAppPath + @"\Test";

                    DeleteDecrptFolder (m_strResultPath);

                    if (!System.IO.Directory.Exists (m_strResultPath))
                        System.IO.Directory.CreateDirectory (m_strResultPath);

                    m_strResultPath = System.IO.Path.Combine (m_strResultPath, "parameter.xml");

                    m_strDestFile = m_strResultPath;

                    objDoc.Save (m_strDestFile);
                }

                else
                {
                    // decrypt product license file
                    string m_strSourceFile = files[0].ToString ( );

                    objSecurityManager = new SecurityManager ( );

                    string m_encreptedPath = objSecurityManager.DecryptParameterFile (m_strSourceFile);

                    m_strDestFile = GetXmlData ( );

                    if (!string.IsNullOrEmpty (m_strDestFile))
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument ( );

                        doc.Load (m_strDestFile);

                        System.Xml.XmlNode objappSettingNode = doc.SelectSingleNode ("appSettings");

                        if (null != objappSettingNode)
                        {
                            System.Xml.XmlNodeList LstNode = doc.SelectNodes ("/appSettings/add[@key='" + p_key + "']");

                            if (LstNode.Count == 0)
                            {
                                System.Xml.XmlElement elem = doc.CreateElement ("add");

                                elem.SetAttribute ("key", p_key);

                                elem.SetAttribute ("value", p_value);

                                objappSettingNode.AppendChild (elem);
                            }

                            else
                            {
                                ((System.Xml.XmlElement)
                                    LstNode[0]).SetAttribute ("value", p_value);
                            }
                        }

                        doc.Save (m_strDestFile);
                    }
                }

                // Encrept XML Data
                bool m_blnResult = objSecurityManager.EncryptXMLFile (m_strDestFile);

                if (m_blnResult)
                {
                    Parameter objParam = new Parameter ( );

                    string m_strProductLicense = objParam.GenerateParameterFile (m_strDestFile);

                    if (!string.IsNullOrEmpty (m_strProductLicense))
                    {
                        string m_encreptedProductLicenseFile = objSecurityManager.EncryptLicensFile (m_strProductLicense);

                        flag = true;
                    }
                }
            }

            catch (System.Exception objException)
            {
                flag = false;
                ExceptionLogger.LogError (m_ClassName, "SetValues", objException);
            }
            finally
            {
                if (System.IO.Directory.Exists (System.IO.Path.GetDirectoryName (m_strDestFile)))
                    DeleteDecrptFolder (System.IO.Path.GetDirectoryName (m_strDestFile));
            }

            return (flag);
        }


        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public string GetValue (string p_key)
        {
            string m_strAppPath = System.IO.Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly ( ).Location);

            string m_strVlaue = null;
            
            try
            {
                // Read first product xml file
                var files = System.IO.Directory.GetFiles (m_strAppPath, "*.prop",
                    System.IO.SearchOption.TopDirectoryOnly);

                for (int i = 0; i < files.Length; i++)
                {
                    // decrypt product license file
                    string m_strSourceFile = files[i].ToString ( );

                    SecurityManager objSecurityManager = new SecurityManager ( );

                    string m_encreptedPath = objSecurityManager.DecryptParameterFile (m_strSourceFile);

                    string m_strDestFile = GetXmlData ( );

                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument ( );

                    doc.Load (m_strDestFile.ToString ( ));

                    System.Xml.XmlNode M_IDNode = doc.SelectSingleNode ("appSettings/add[@key='M_ID']");

                    if (!(null == M_IDNode))
                    {
                        string strValue = null;

                        if (M_IDNode.Attributes ["value"] != null)
                            strValue = M_IDNode.Attributes ["value"].Value;

                        if (!(null == strValue))
                        {
                            if (strValue == f_HDDSerialNumber.getSerialNumber ( ))
                            {
                                System.Xml.XmlNode objappSettingNode = doc.SelectSingleNode ("appSettings/add[@key='" + p_key + "']");
                                if (!(null == objappSettingNode))
                                {
                                    if (objappSettingNode.Attributes ["value"] != null)
                                        m_strVlaue = objappSettingNode.Attributes ["value"].Value;
                                }
                            }
                            else
                            {
                                throw (new System.Exception ("Invalid Property File"));
                            }
                        }
                    }
                }
            }

            catch (System.Exception objException)
            {
                ExceptionLogger.LogError (m_ClassName, "GetValues", objException);
            }
            finally
            {
                DeleteDecrptFolder (System.IO.Path.Combine (m_strAppPath,
                    @"DecryptTempParam"));

            }

            return (m_strVlaue);
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private static void DeleteDecrptFolder (string f_strApplicationPath)
        {
            try
            {
                if (System.IO.Directory.Exists (f_strApplicationPath))
                {
                    string [] fileList = System.IO.Directory.GetFiles (f_strApplicationPath);

                    // delete all decrypted files
                    for (int i = 0; i < fileList.Length; i++)
                    {
                        try
                        {
                            System.IO.File.Delete (fileList [i]);
                        }

                        catch (System.Exception objException)
                        {
                            ExceptionLogger.LogError ("LicenseDetails", "DeleteFile",
                                objException);
                        }
                    }

                    System.IO.Directory.Delete (f_strApplicationPath);
                }
            }

            catch (System.Exception objException)
            {
                ExceptionLogger.LogError ("LicenseDetails", "DeleteDecrptFolder",
                    objException);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private string GetXmlData ()
        {
            string strResult = null;
            string m_parameterFilename = null;
            string strAppPath = System.IO.Path.GetDirectoryName (System.Reflection.Assembly.GetExecutingAssembly ( ).Location);

            try
            {
                int m_intPayLoadOffset = 0; int payLoadSize = 0;

                byte [] bytePlay = null;
                string directoryPath = strAppPath + @"\DecryptTempParam";

                // search parameter file in Decrypted directory
                var files1 = System.IO.Directory.GetFiles (directoryPath, "*.prop",
                    System.IO.SearchOption.AllDirectories);

                if (files1.Length >0)
                {
                    for (int i = 0; i < files1.Length; i++)
                    {
                        m_parameterFilename = files1 [i];
                    }
                }

                if (System.IO.File.Exists (m_parameterFilename))
                {
                    byte [] Data = System.IO.File.ReadAllBytes (m_parameterFilename);

                    byte [] intSize = new byte [4];

                    if (!(null == Data))
                    {
                        int intRand = Data [0] % 16;

                        m_intPayLoadOffset = Data [intRand];

                        int random = Data [intRand];

                        int byteSize = Data [intRand + 1];

                        if (byteSize == 0)
                        {
                            int i = intRand + 2;

                            for (int k = 0; k < intSize.Length; k++)
                                intSize [k] = Data [i++];

                            if (Data [i] == 0)
                            {
                                payLoadSize = System.BitConverter.ToInt32 (intSize, 0);
                            }

                            bytePlay = new byte [payLoadSize];

                            int m_intMainLoop = m_intPayLoadOffset;

                            int j = 0;

                            while (m_intMainLoop < (m_intPayLoadOffset + payLoadSize))
                            {
                                try
                                {
                                    bytePlay [j] = Data [m_intMainLoop];
                                }

                                catch (System.Exception objException)
                                {
                                    ExceptionLogger.LogError (m_ClassName, "GetXmlData", objException);
                                }

                                m_intMainLoop++;
                                j++;
                            }
                        }

                        string filename = strAppPath + @"\DecryptTempParam\Parameter.xml";

                        // now create decrypted parameter file
                        System.IO.File.WriteAllBytes (filename, bytePlay);

                        // Decrypt XML File
                        SecurityManager objSecurityManager = new SecurityManager ( );

                        strResult = objSecurityManager.DecryptParamXMLFile (filename);
                    }
                }
            }

            catch (System.Exception objException)
            {
                ExceptionLogger.LogError (m_ClassName, "GetXmlData", objException);
            }

            return (strResult);
        }
    }
}
