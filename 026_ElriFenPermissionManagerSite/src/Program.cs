/*
 * Installs or removes an IIS web site and its application pool through the IIS ADSI metabase
 * paths, depending on the first command-line argument. Install reads IISConfig.xml from the common
 * x86 program files folder. It then creates a pool that runs under the configured domain account,
 * and a site with the fixed identifier SiteID whose root virtual directory uses that pool. Last,
 * it overwrites the password stored in the XML file. Uninstall reloads the same file only for the
 * pool name, then deletes the site by SiteID and then the pool. Errors are printed and wait for a
 * key press instead of propagating.
 */
using System;
using System.Resources;
using System.Threading;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using System.DirectoryServices;


namespace ElriFen.PermissionManagerSite
{
    class Program
    {
        /// <summary>
        /// Fixed site identifier shared by CreateSite and DeleteSite; uninstall finds the site only
        /// through this value, never by its name.
        /// </summary>
        private static string SiteID = "841700";
        /// <summary>
        /// ADSI roots under which pools and sites are added; child paths for deletion are built by
        /// appending "/" and a name.
        /// </summary>
        private static string PoolRoot = "IIS://Localhost/W3SVC/AppPools";
        private static string SiteRoot = "IIS://Localhost/W3SVC";


        static void Main(string[] args)
        {
            // Matching is case-sensitive; no argument, or any value other than "Install" or
            // "Uninstall", does nothing except wait the final second.
            switch ((args != null && args.Length > 0) ? args[0] : string.Empty)
            {
                case "Install":
                    InstallIIS();
                    break;
                case "Uninstall":
                    UninstallIIS();
                    break;
            }

            Thread.Sleep(1000);
        }

        private static void InstallIIS()
        {
            Console.WriteLine(" ");
            Console.WriteLine(" ");
            Console.WriteLine("Configurate IIS. ");

            try
            {
                // The pool is created before the site because the site's root directory refers to
                // it by name, and the site name is passed as that pool name.
                IISConfig iisConfig = LoadConfig();
                //Set app pool for iis
                CreateAppPool(iisConfig.SiteName.name, iisConfig.DomainName.name, iisConfig.UserName.name, iisConfig.UserPass.pass);
                //Set site in iis
                CreateSite(iisConfig.SiteName.name, iisConfig.SitePort.port, iisConfig.SitePath.path, iisConfig.SiteName.name);
                Console.WriteLine("Done.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error occurs. Please config IIS manually");
                Console.WriteLine(ex.ToString());
                Console.ReadKey();
            }
            finally
            {
                // Runs in finally, so the stored password is masked whether or not setup
                // succeeded; a failure here, such as a missing file, is reported on its own.
                try
                {
                    //Remove config pass
                    RemovePass();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    Console.ReadKey();
                }
            }
        }

        private static void UninstallIIS()
        {
            Console.WriteLine(" ");
            Console.WriteLine(" ");
            Console.WriteLine("Remove Site. ");

            try
            {
                // The config is loaded only for the pool name; if the file is missing or
                // unreadable, this throws and nothing is deleted.
                IISConfig iisConfig = LoadConfig();
                // The site is removed before its pool; if DeleteSite throws, the pool is left in
                // place.
                DeleteSite();
                DeletePool(iisConfig.SiteName.name);
                Console.WriteLine("Done.");
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error occurs. Please config IIS manually");
                Console.WriteLine(ex.ToString());
                Console.ReadKey();
            }
        }

        /// <summary>
        /// A missing file or malformed XML throws out of this method, and callers report it in
        /// their catch blocks.
        /// </summary>
        private static IISConfig LoadConfig()
        {
            IISConfig iisConfig = null;
            var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            string iisConfigPath = commonPath + @"\PermissionManagement\IISConfig.xml";

            using (XmlReader reader = XmlReader.Create(iisConfigPath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(IISConfig));
                iisConfig = serializer.Deserialize(reader) as IISConfig;
            }

            return iisConfig;
        }

        private static void RemovePass() 
        {
            var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            string iisConfigPath = commonPath + @"\PermissionManagement\IISConfig.xml";

            XmlDocument configDoc = new XmlDocument();
            configDoc.Load(iisConfigPath);
            var node = configDoc.SelectSingleNode("IISConfig/UserPass");
            // Only the pass attribute of the first IISConfig/UserPass element is replaced with
            // "***"; if that element or attribute is absent, this line throws a
            // NullReferenceException.
            node.Attributes["pass"].Value = "***";
            configDoc.Save(iisConfigPath);   
        }

        private static void CreateAppPool(string appPoolName, string domainName, string username, string password)
        {
            // Returning here creates nothing, but InstallIIS still goes on to CreateSite with the
            // same name.
            if (string.IsNullOrEmpty(appPoolName))
            {
                Console.WriteLine("App Pool Name is empty");
                return;
            }

            //AppCreate application pool
            DirectoryEntry appPool;
            DirectoryEntry appPools = new DirectoryEntry(PoolRoot);
            //新建并配置一个应用程序池
            appPool = appPools.Children.Add(appPoolName, "IIsApplicationPool");
            appPool.Properties["ManagedPipelineMode"].Value = 0; //0表示集成模式，1表示经典模式
            appPool.Properties["AppPoolIdentityType"].Value = 3; //自定义模式
            appPool.Properties["WAMUserName"].Value = string.Format(@"{0}\{1}", domainName, username); //用户名
            appPool.Properties["WAMUserPass"].Value = password; //密码     
            // The properties set above reach IIS only with this commit.
            appPool.CommitChanges();
        }

        private static void CreateSite(string siteName, string siteport, string physicalPath, string appPoolName)
        {
            DirectoryEntry services = new DirectoryEntry(SiteRoot);
            string schemaClassName = services.SchemaClassName.ToString();
            // Sites can only be added under a node whose schema class ends in "Service"; the child
            // class comes from swapping that suffix, so "IIsWebService" becomes "IIsWebServer".
            if (schemaClassName.EndsWith("Service"))
            {
                DirectoryEntries sites = services.Children;
                //站点以服务方式指定到IIS管理语句                                   
                DirectoryEntry site = sites.Add(SiteID, schemaClassName.Replace("Service", "Server"));
                //IIS属性设置                            
                site.Properties["ServerComment"][0] = siteName; //站点名称                            
                // The binding format is IP:port:host with IP and host left empty, so port "8080"
                // becomes ":8080:".
                site.Properties["ServerBindings"].Value = string.Format(":{0}:", siteport); //绑定端口
                site.CommitChanges();//保存更改
                DirectoryEntry vdir = site.Children.Add("Root", "IIsWebVirtualDir"); //子节点Root                            
                vdir.Properties["Path"][0] = physicalPath; //指定物理文件夹                            
                vdir.Properties["AccessScript"][0] = true; //启动脚本                            
                vdir.Properties["AppPoolId"][0] = appPoolName; //所属应用程序池                            
                vdir.Properties["AccessFlags"][0] = 513; //访问权限                            
                vdir.CommitChanges(); //保存更改             
            }
            else
            {
                // Reached when the W3SVC node's schema class does not end in "Service"; InstallIIS
                // catches and prints this exception.
                throw new Exception(" Failed. A site can only be created in a service node.");
            }
        }

        private static void DeleteSite()
        {
            string sitePath = SiteRoot + "/" + SiteID;
            DirectoryEntry siteEntry = new DirectoryEntry(sitePath);
            siteEntry.DeleteTree();
        }

        private static void DeletePool(string appPoolName)
        {
            // The pool path uses the configured site name, the same name CreateAppPool received
            // during install.
            string poolPath = PoolRoot + "/" + appPoolName;
            DirectoryEntry poolEntry = new DirectoryEntry(poolPath);
            poolEntry.DeleteTree();
        }
    }
}
