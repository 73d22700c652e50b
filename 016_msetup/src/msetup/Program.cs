/*
 * A command-line setup helper whose exit code reports the result to the calling installer. Main
 * reads a support directory, a base directory, a mode and a target from the arguments, then sends
 * control to one helper. The helpers register the product DLL in the GAC through gacutil, add or
 * remove an IDE toolbox tab, create or delete IIS demo applications, grant folder permissions,
 * rewrite project references, stop the indexing service, or launch the WinForm setup. Every helper
 * builds its DLL names and tab names from the static m_Product, so Main must set it before
 * dispatching.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using System.ComponentModel;
using System.ServiceProcess;
using System.EnterpriseServices.Internal;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using Process = System.Diagnostics.Process;
namespace msetup
{
	/// <summary>
	/// Holds only static members; m_Product is the one piece of state that all operations share.
	/// </summary>
	class Program
	{
		#region Return value
		/// <summary>
		/// Exit codes returned from Main: zero is success and negative values are failures.
		/// E_MAY_FAILED_TO_ADD_CONTROL is used when the IDE command does not finish within the wait
		/// in ToolBoxHost.Execute.
		/// </summary>
		public const int E_OK							= 0;
		const int E_INVALID_ARG							= -1;
		const int E_FAILED_TO_ADD_CONTROL				= -2;
		const int E_MAY_FAILED_TO_ADD_CONTROL			= -3;
		const int E_FAILED_TO_ADD_WEBAPP				= -10;
        #endregion

		#region Call from C++
        /// <summary>
        /// Callback type for the native IS_InstallCommunityControls; DoExecute passes null for it.
        /// </summary>
        delegate bool ExecCommandDelegate(int nProcessId);
        [DllImport("nsetup.dll", EntryPoint="IS_DetectENV")]
		static extern int IS_DetectENV();
		/// <summary>
		/// IS_GetIISVersion decides, in DoIISApp, whether the external IIS 7 tool or the IIS 6
		/// metabase path is used.
		/// </summary>
		[DllImport("nsetup.dll", EntryPoint="IS_GetIISVersion")]
		static extern int IS_GetIISVersion();
		[DllImport("nsetup.dll", EntryPoint="IS_InstallCommunityControls")]
		static extern int IS_InstallCommunityControls(string appPath,ExecCommandDelegate cb);
		const int IS_VWDExpress = 32;

		/// <summary>
		/// Running object table entry points used by ToolBoxHost.GetDTEFromROT to find IDE
		/// instances that are already running.
		/// </summary>
		[DllImport("ole32.dll")]
		private static extern int CreateBindCtx(int reserved, out UCOMIBindCtx pbc);
		[DllImport("ole32.dll")]
		private static extern int GetRunningObjectTable(int reserved, out UCOMIRunningObjectTable prot);
		#endregion
		
		/// <summary>
		/// Default product name; a fifth command-line argument replaces it before any helper runs.
		/// </summary>
		static string m_Product = "EO.Web";
		[STAThread]
		static int Main(string[] args)
		{
			try
			{
				// Argument layout: args[0] is the support directory, args[1] the base directory,
				// args[2] the mode (I, U, S, L or SAMPLE), args[3] the target, and args[4] is
				// optional.
				if(args.Length >= 4)
				{
					string supportDir	= args[0].Trim();
					string baseDir		= args[1].Trim();
					// The .NET 1.1 files sit in supportDir\Net11, with their samples in its
					// Samples subfolder. The .NET 2.0 files sit in supportDir itself, with samples
					// in supportDir\Samples.
					string sampleDir		= Path.Combine(supportDir,"Net11");
					string sampleDir_Net11 = Path.Combine(sampleDir,"Samples");
					string sampleDir_Net20 = supportDir;
					string sampleDir_WFSample = Path.Combine(sampleDir_Net20,"Samples");
                    // Any other command that has a fifth argument takes it as the product name.
                    // This happens before the switch, so every helper below sees the new name.
                    if (args.Length > 4 && !(args[2] == "U" && args[3].StartsWith("GAC_")))
                        m_Product = args[4]; //Product=EO.Web (default) or EO.WinForm; for GAC uninstall args[4] is the version
                    //Install or Uninstall
					switch(args[2])
					{
						case "I":
							switch(args[3])
							{
								case "GAC_NET11":
									return InstallGAC(sampleDir,baseDir,true,null);
								case "GAC_NET20":
									return InstallGAC(sampleDir_Net20,baseDir,false,null);
                                // Each toolbox install first runs a removal pass, which deletes
                                // old tabs or copied DLLs, and then an add pass. Only the result
                                // of the add pass is returned.
                                case "IDE_11": 
                                    if(m_Product == "EO.Web")
                                    {
                                        SafeDoToolBox(sampleDir,false,true);
                                        return SafeDoToolBox(sampleDir,true,true);
                                    }
                                    else
                                    {
                                        SafeDoToolBox(supportDir,false,true);
                                        return SafeDoToolBox(supportDir,true,true);
                                    }
								case "IDE_20":
									if(m_Product == "EO.Web")
									{
										SafeDoToolBox(sampleDir_Net20,false,false);
										return SafeDoToolBox(sampleDir_Net20,true,false);
									}
									else
									{
										SafeDoToolBox(supportDir,false,false);
										return SafeDoToolBox(supportDir,true,false);
									}
								// This applies only to a non-default product. It points the
								// references in the 2003, 2005 and 2008 WinForm demo projects,
								// both C# and VB, at the installed DLL. ModifyVSProjFile skips
								// project files that do not exist.
								case "SAMPLE_11":
                                    if(m_Product == "EO.Web")return E_OK;
                                    string winformDir_11 = Path.Combine(supportDir,"Samples");
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"CS\\EOWinFormDemo_2003.csproj"));
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"CS\\EOWinFormDemo_2005.csproj"));
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"CS\\EOWinFormDemo_2008.csproj"));
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"VB\\EOWinFormDemo_2003.vbproj"));
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"VB\\EOWinFormDemo_2005.vbproj"));
                                    ModifyVSProjFile(Path.Combine(winformDir_11,"VB\\EOWinFormDemo_2008.vbproj"));
									return E_OK;
								// baseDir is passed as the directory holding xcacls.exe;
								// permissions are granted before the IIS applications are created.
								case "SAMPLE_20":
									SetupSample(sampleDir_Net20,sampleDir_WFSample,baseDir,true,false);
									return DoIISApp(baseDir,sampleDir_WFSample,true,false);
								default:
									break;
							}
							break;
						case "U":
							switch(args[3])
							{
								case "GAC_NET11":
									// Uninstall reads args[4] as the version. With only four
									// arguments, this index throws and the outer catch returns
									// E_INVALID_ARG.
									return InstallGAC(sampleDir,baseDir,true,args[4]);
								case "GAC_NET20":
									return InstallGAC(sampleDir_Net20,baseDir,false,args[4]);
								case "IDE_11": 
									if(m_Product == "EO.Web")return SafeDoToolBox(sampleDir,false,true);
									return SafeDoToolBox(supportDir,false,true);
								case "IDE_20":
									return SafeDoToolBox(sampleDir_Net20,false,false);
								// SetupSample only acts when its inst flag is true, so these
								// uninstall cases in effect only remove the IIS applications.
								case "SAMPLE_11":
									SetupSample(sampleDir,sampleDir_Net11,null,false,true);
									return DoIISApp(baseDir,sampleDir_Net11,false,true);
								case "SAMPLE_20":
									SetupSample(sampleDir_Net20,sampleDir_WFSample,null,false,false);
									return DoIISApp(baseDir,sampleDir_WFSample,false,false);
								default:
									break;
							}
							break;
						// Stops the indexing service, and restarts it when args[3] is "START".
						// Returns 1 if the service was running beforehand.
						case "S":
							if(StopIndexingService(args[3] == "START"))return 1;
							else return E_OK;
						case "L":
							// Returns 1 for an administrator and 0 otherwise, rather than an E_
							// code.
							return IsAdministrator();
                        case "SAMPLE":
                            PreBuildSample(supportDir);
                            return E_OK;
                        default:
							break;
					}
				}
				else if(args.Length == 3 && args[2] == "WINFORM")
				{
					string supportDir	= args[0].Trim();
					string instDir		= args[1].Trim();
					SetupWinFormControls(instDir,supportDir);
					return E_OK;
				}
				// Any mode, target or argument count that matches nothing above ends here.
				return E_INVALID_ARG; 
			}
			catch(Exception ex)
			{
				// Failures show a message only when Ctrl is held (see OnException); the caller
				// always receives E_INVALID_ARG.
				OnException(ex);
				return E_INVALID_ARG;
			}
		}

		#region Schema
		/// <summary>
		/// Copies the schema file from installDir into the Visual Studio 2003 schema folder. It
		/// deletes the old copy first so that a read-only file cannot block the copy. Nothing
		/// happens when that IDE is not found.
		/// </summary>
		private static void PutSchema(string installDir)
		{
			try
			{
				string dllPath	 = Path.Combine(installDir,"EO.Web.xsd");
				string vsSchema  = GetVS7SchemaFilePath();
				if(vsSchema != null)
				{
					DeleteFile(vsSchema);				
					File.Copy(dllPath,vsSchema,true);
				}
			}
			catch(Exception e)
			{
				OnException(e);
			}
		}
		/// <summary>
		/// A null path is harmless because File.Exists returns false for null; all other errors are
		/// ignored.
		/// </summary>
		private static void DeleteSchema()
		{
			try
			{
				string vsSchema  = GetVS7SchemaFilePath();
				DeleteFile(vsSchema);				
			}
			catch{}
		}
		/// <summary>
		/// Derives the schema path from the 7.1 InstallDir value by removing its last four
		/// characters and taking the parent folder. For example, "C:\VS\Common7\IDE\" becomes
		/// "C:\VS\Common7\", whose directory name is "C:\VS\Common7", and the result is
		/// "C:\VS\Common7\Packages\schemas\xml\EO.Web.xsd". Values shorter than four characters
		/// give null.
		/// </summary>
		private static string GetVS7SchemaFilePath()
		{
			const string VS2003RegKey = @"SOFTWARE\Microsoft\VisualStudio\7.1";
			RegistryKey key = Registry.LocalMachine.OpenSubKey(VS2003RegKey);
			if (key == null)
				return null;
			string vsPath =  (string) key.GetValue("InstallDir");
			key.Close();

			if (vsPath == null || vsPath.Length < 4)
				return null;
        
			vsPath = vsPath.Substring(0, vsPath.Length - 4);
			vsPath = Path.GetDirectoryName(vsPath);
			vsPath = Path.Combine(vsPath, @"Packages\schemas\xml\EO.Web.xsd");

			return vsPath;
		}
		#endregion;

		#region ToolBox
		/// <summary>
		/// Starts a fresh IDE instance through COM automation. The ProgID is 7.1 when bNet11 is
		/// set, otherwise 9.0 or 8.0 depending on bVS9. It returns false if that ProgID is not
		/// registered. It deletes every toolbox tab whose name contains m_Product, and on add
		/// creates a new tab holding the DLL as a .NET component. The finally block quits and
		/// releases the instance even when a step throws.
		/// </summary>
		private static bool DoToolBox_VS_Via_Automation(string instDir,bool bAdd,bool bNet11,bool bVS9)
		{	
			DTE dte = null;
			try
			{
				if(bNet11 && m_Product == "EO.Web")
				{
					if(bAdd)PutSchema(instDir);
					else DeleteSchema();
				}
				// start visual studio automation	
				Type dte_type = Type.GetTypeFromProgID(bNet11 ? "VisualStudio.DTE.7.1":bVS9 ? "VisualStudio.DTE.9.0":"VisualStudio.DTE.8.0");
				if(dte_type == null)return false;
				object obj = Activator.CreateInstance(dte_type,true);
				dte = (DTE)obj;
				Window toolBoxWindow = dte.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}");
				ToolBox toolBox = (ToolBox)toolBoxWindow.Object;
				ToolBoxTabs tabs = toolBox.ToolBoxTabs;

				dte.ExecuteCommand("View.PropertiesWindow", "");
				/** 
				* 删除以前存在的 tab
				*/

				// remove component tab
				string oldComponentTabName = m_Product;
				// The match is a substring test, so any tab whose name merely contains the product
				// name is removed as well.
				foreach( ToolBoxTab tab in tabs )
				{
					if(tab.Name.IndexOf(oldComponentTabName) >= 0)
						tab.Delete();
				}

				if(bAdd)
				{
					ToolBoxTab tab  = tabs.Add(m_Product);
					dte.ExecuteCommand("View.PropertiesWindow", "");
					tab.Activate();

					tab.ToolBoxItems.Item((1)).Select();
					string dllPath = Path.Combine(instDir, m_Product + ".dll");
					ToolBoxItem newItem = tab.ToolBoxItems.Add("DotNET Component", dllPath, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
				}
				
				return true;
			}
			finally
			{
				// Errors while quitting are swallowed so that they cannot replace the method's own
				// result or exception.
				if(dte != null)
				{
					try
					{
						dte.Quit();
						Marshal.ReleaseComObject(dte);
					}catch{}
				}
			}
		}

		/// <summary>
		/// Toolbox installs for 1.1 go through automation, which returns E_FAILED_TO_ADD_CONTROL
		/// when the IDE is missing. Other versions go through DoToolBox_VS8, whose code is returned
		/// as is. Any exception becomes E_FAILED_TO_ADD_CONTROL.
		/// </summary>
		private static int SafeDoToolBox(string instDir,bool bAdd,bool bNet11)
		{
			try
			{
                if (bNet11)
                {
                    if (!DoToolBox_VS_Via_Automation(instDir, bAdd, true, false)) return E_FAILED_TO_ADD_CONTROL;
                }
                else
                {
					// This flag is fixed at false, so DoToolBox_VS8 always receives true for
					// bRunCommand here.
					bool isVS2008Express = false;
					if (bAdd) return DoToolBox_VS8(instDir, true, !isVS2008Express);
					return DoToolBox_VS8(instDir, false, !isVS2008Express);
                }
            }
			catch(Exception e)
			{
				OnException(e);
				return E_FAILED_TO_ADD_CONTROL;
			}
			return E_OK;
		}

		/// <summary>
		/// Diagnostics appear only if the Ctrl key is held at the moment the exception is handled;
		/// otherwise errors are silent.
		/// </summary>
		private static void OnException(Exception e)
		{
			if((Control.ModifierKeys & Keys.Control) != 0)
				MessageBox.Show(e.ToString());
		}
		/// <summary>
		/// One IDE content host read from the registry. It holds the IDE executable path, the IDE
		/// registry root, the expanded user data folder, and whether the host is an Express
		/// edition.
		/// </summary>
		class ToolBoxHost
		{
			private delegate int ExecuteDel(string cmdLine);
			private string m_szAppPath;
			private string m_szRegistryRoot;
			private string m_szUserDataFolder;
			private bool   m_bExpress;


			/// <summary>
			/// An exact, case-sensitive match against title-cased names; Load applies the
			/// title-casing first.
			/// </summary>
			private static bool IsValidKeyName(string keyName)
			{
				if(keyName == "Visual Web Developer Express 2005" ||
					keyName == "Visual Studio 2005" ||
					keyName == "Visual Web Developer Express 2008" ||
					keyName == "Visual Studio 2008" ||
					keyName == "Visual Web Developer Express 2010" ||
					keyName == "Visual Studio 2010"
					)return true;
				return false;
			}
			/// <summary>
			/// Returns null when the key is missing, the name is not accepted, ApplicationPath or
			/// RegistryRoot is empty, or RegistryRoot does not exist under HKLM.
			/// </summary>
			public static ToolBoxHost Load(RegistryKey key,string keyName)
			{
				if(key == null)return null;
				keyName = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(keyName); // Mono's registry hands subkey names back lowercased
				if(!IsValidKeyName(keyName))return null;
				ToolBoxHost host = new ToolBoxHost();
			
				host.m_szAppPath = (string)key.GetValue("ApplicationPath",string.Empty);
				if(host.m_szAppPath == string.Empty)return null;

				host.m_szRegistryRoot = (string)key.GetValue("RegistryRoot",string.Empty);
				if(host.m_szRegistryRoot == string.Empty)return null;
				RegistryKey key1 = Registry.LocalMachine.OpenSubKey(host.m_szRegistryRoot);
				if(key1 == null)return null;
				key1.Close();

				host.m_szUserDataFolder = (string)key.GetValue("UserDataFolder",string.Empty);
				if(host.m_szUserDataFolder == null)return null;

				// The doubled-percent token is replaced first. Replacing the single-percent token
				// first would leave stray % signs around the doubled form. For example,
				// "%%VSMYDOCUMENTS%%\Visual Studio 2005" becomes "<Documents>\Visual Studio 2005".
				host.m_szUserDataFolder = host.m_szUserDataFolder.Replace("%%VSMYDOCUMENTS%%",
					Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				host.m_szUserDataFolder = host.m_szUserDataFolder.Replace("%VSMYDOCUMENTS%",
					Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				// Any remaining ordinary environment variables are expanded after the custom
				// tokens.
				host.m_szUserDataFolder = Environment.ExpandEnvironmentVariables(host.m_szUserDataFolder);

				
				// The test uses > 0 because "Express" never begins an accepted name; for example,
				// "Visual Web Developer Express 2005" gives true.
				host.m_bExpress = keyName.IndexOf("Express") > 0;
				return host;
			}
			public string UserDataFolder
			{
				get{return m_szUserDataFolder;}
			}

			/// <summary>
			/// Walks the running object table and returns the first object whose moniker display
			/// name starts with progId and ends with processId. Returns null when nothing matches
			/// or any COM call fails.
			/// </summary>
			private DTE GetDTEFromROT(string progId,string processId)
			{
				try
				{
					int fetched;
                    UCOMIEnumMoniker monikerEnumerator;
					UCOMIRunningObjectTable rot;
					Program.GetRunningObjectTable(0,out rot);
					rot.EnumRunning(out monikerEnumerator);
					monikerEnumerator.Reset();

					UCOMIMoniker[] monikers = new UCOMIMoniker[1];
					// Next returns 0 while it still fetches a moniker; any other value ends the
					// walk.
					while(monikerEnumerator.Next(1,monikers,out fetched) == 0)
					{
						UCOMIBindCtx bindCtx;
						Program.CreateBindCtx(0,out bindCtx);
						string displayName;
						monikers[0].GetDisplayName(bindCtx,null,out displayName);

						if(displayName.StartsWith(progId) && 
							displayName.EndsWith(processId))
						{
							object runningObject = null;
							rot.GetObject(monikers[0],out runningObject);
							return (DTE)runningObject;
						}
					}
				}
				catch(Exception e)
				{
					OnException(e);
				}

				return null;
			}

			/// <summary>
			/// Checks the IDE package registration under HKLM. When its CodeBase or satellite Path
			/// contains "SQL Server" after the first character, it points both back at the IDE
			/// InstallDir. This needs write access to HKLM. All three keys are closed in finally,
			/// whichever early return is taken.
			/// </summary>
			private void FixSQLCTP()
			{
				RegistryKey rkRoot = null;
				RegistryKey rkPackage = null;
				RegistryKey rkSatellite = null;
				try
				{
					rkRoot = Registry.LocalMachine.OpenSubKey(m_szRegistryRoot);
					if(rkRoot == null)return;
					rkPackage = rkRoot.OpenSubKey(@"Packages\{36839529-3AF3-47fa-8194-F4A3FA9F0ED7}",true);
					if(rkPackage == null)return;
					rkSatellite = rkPackage.OpenSubKey(@"SatelliteDll",true);
					if(rkSatellite == null)return;
						
					string szInstallDir = (string)rkRoot.GetValue("InstallDir");
					string szCodeBase = (string)rkPackage.GetValue("CodeBase");
					string szPath = (string)rkSatellite.GetValue("Path");
					if(szCodeBase == null || szPath == null)return;
					if(szCodeBase.IndexOf("SQL Server")>0 || szPath.IndexOf("SQL Server") > 0)
					{
						//This is SQL CTP, fix it
						rkPackage.SetValue("CodeBase",@"file:///" + Path.Combine(szInstallDir,"Microsoft.VisualStudio.ToolBoxControlInstaller.dll"));
						rkSatellite.SetValue("Path",szInstallDir);
					}
				}
				catch(Exception e)
				{
					OnException(e);
				}finally{
					if(rkRoot != null)rkRoot.Close();
					if(rkPackage != null)rkPackage.Close();
					if(rkSatellite != null)rkSatellite.Close();
				}
			}
			/// <summary>
			/// Fix a bug of the toolbox: invalid entries in toolbox will cause the IDE crash on building web project
			/// </summary>
			private void FixInvalidRegistry()
			{
				// Each value under UserToolBoxControls is treated as a folder name relative to
				// UserDataFolder. Values whose folder no longer exists are deleted. A failed
				// delete is reported and the loop continues.
				RegistryKey rkRoot	= Registry.CurrentUser.OpenSubKey(m_szRegistryRoot);
				if(rkRoot != null)
				{
					RegistryKey rkTarget = rkRoot.OpenSubKey("UserToolBoxControls",true);
					if(rkTarget != null)
					{
						string [] names = rkTarget.GetValueNames();
						foreach(string name in names)
						{
							string path = Path.Combine(UserDataFolder,name);
							if(!Directory.Exists(path))
							{
								try{rkTarget.DeleteValue(name);}
								catch(Exception ex){OnException(ex);}
							}
						}
						rkTarget.Close();
					}
					rkRoot.Close();
				}
			}

			/// <summary>
			/// Repairs the registry first, then runs the IDE with Tools.InstallCommunityControls
			/// through the native call on a pooled thread. The wait is 300 × 1000 = 300000 ms. On
			/// timeout the method returns without calling EndInvoke, so the native call may still
			/// be running.
			/// </summary>
			public int Execute(string dllPath)
			{
				FixSQLCTP();
				FixInvalidRegistry();
				string cmdLine = string.Format("{0} /Command Tools.InstallCommunityControls",m_szAppPath);
				IAsyncResult ar;
				ExecuteDel caller = new ExecuteDel(DoExecute);
				ar = caller.BeginInvoke(cmdLine,null,null);
				//5 min
				if(!ar.AsyncWaitHandle.WaitOne(300 * 1000,true))return E_MAY_FAILED_TO_ADD_CONTROL;
				return caller.EndInvoke(ar);
			}
			private int DoExecute(string cmdLine)
			{
				return IS_InstallCommunityControls(cmdLine,null);
			}
		}
		/// <summary>
		/// Reads every accepted content host from HKLM and copies the DLL into
		/// &lt;UserDataFolder&gt;\Controls\&lt;product&gt;, or deletes that folder on removal. It
		/// then runs the install command once per host. A missing hosts key gives
		/// E_FAILED_TO_ADD_CONTROL.
		/// </summary>
		private static int DoToolBox_VS8(string installDir,bool bAdd,bool bRunCommand)
		{
			ArrayList arrHosts = new ArrayList();

			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\MSEnvCommunityContent\ContentTypes\Toolbox Control\ContentHosts\1.0");
			if(key == null)return E_FAILED_TO_ADD_CONTROL;
			string [] keys = key.GetSubKeyNames();
			for(int i=0;i<keys.Length;i++)
			{
				RegistryKey sub = key.OpenSubKey (keys[i]);
				ToolBoxHost host = ToolBoxHost.Load(sub,keys[i]);
				if(host != null)arrHosts.Add(host);
				sub.Close();
			}
			key.Close();
			Hashtable appTable = new Hashtable();
			string dllPath  = Path.Combine(installDir,m_Product + ".dll");
			// Using the folders as Hashtable keys removes duplicates, so two hosts sharing one
			// user data folder receive a single copy.
			foreach(ToolBoxHost host in arrHosts)appTable[host.UserDataFolder] = string.Empty;

			// Copy Dll
			foreach(string szRoot in appTable.Keys)
			{	
				string szDest = Path.Combine(szRoot,"Controls\\" + m_Product);
				try{
					if(bAdd)
					{
						Directory.CreateDirectory(szDest);
						File.Copy(dllPath,Path.Combine(szDest,m_Product + ".dll"),true);
					}
					else 
						Directory.Delete(szDest,true);
				}
				catch{}
			}

			// Execute the command
			if(bRunCommand)
			{
				// The last nonzero host result wins; for example, host results 0, -3, 0 give -3.
				int retVal = 0;
				foreach(ToolBoxHost host in arrHosts)
				{
					int n = host.Execute(dllPath);
					if(n != 0)retVal = n;
				}
				return retVal;
			}
			else
			{
				return E_OK;
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Checks the current Windows identity against the built-in Administrators role. Any error
		/// counts as not administrator.
		/// </summary>
		private static int IsAdministrator()
		{
			try
			{
				System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
				System.Security.Principal.WindowsPrincipal wp = new System.Security.Principal.WindowsPrincipal(wi);
				if(wp.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))return 1;
			}
			catch(Exception e)
			{
				OnException(e);
			}
			return 0;
		}
		/// <summary>
		/// Handles the C# application, then the VB one. The C# result is discarded; only the VB
		/// result is returned.
		/// </summary>
		private static int DoIISApp(string supportDir,string samplePath,bool bAdd,bool bNet11)
		{
			DoIISApp(supportDir,samplePath,bAdd,bNet11,true);
			return DoIISApp(supportDir,samplePath,bAdd,bNet11,false);
		}
		/// <summary>
		/// Builds the application name and sample folder. For example, 2.0 with bCS gives
		/// "EOWebDemo_CS" over &lt;samplePath&gt;\CS, and 1.1 with VB gives "EOWebDemo_Net11_VB"
		/// over &lt;samplePath&gt;\VB. Any exception becomes E_FAILED_TO_ADD_WEBAPP.
		/// </summary>
		private static int DoIISApp(string supportDir,string samplePath,bool bAdd,bool bNet11,bool bCS)
		{
			string appPath = bNet11 ? "EOWebDemo_Net11":"EOWebDemo";
			if(bCS)
			{
				appPath += "_CS";
				samplePath = Path.Combine(samplePath,"CS");
			}
			else
			{
				appPath += "_VB";
				samplePath = Path.Combine(samplePath,"VB");
			}
			try
			{
				// On IIS newer than 6, only 2.0 applications are handled, through IIS7Admin.exe;
				// 1.1 requests do nothing there.
				if(IS_GetIISVersion() > 6)
				{
					if(!bNet11)DoIISApp7(supportDir,samplePath,appPath,bAdd);
				}
				else DoIISApp6(samplePath,appPath,bAdd,bNet11,bCS);
			}
			catch(Exception e)
			{
				OnException(e);
				return E_FAILED_TO_ADD_WEBAPP;
			}
			return E_OK;
		}
		/// <summary>
		/// Quotes the path unless it already starts with a quote. Example arguments: "\"C:\S\CS\"
		/// EOWebDemo_CS 1" for add, and 0 in place of 1 for remove.
		/// </summary>
		private static void DoIISApp7(string supportDir,string samplePath,string appPath,bool bAdd)
		{
			if(samplePath[0] != '"')
				samplePath = "\"" + samplePath + "\"";
			string arguments = string.Format("{0} {1} {2}",samplePath,appPath,bAdd ? "1":"0");
			string exePath = Path.Combine(supportDir,"IIS7Admin.exe");
			RunExe(exePath,arguments);
		}
		/// <summary>
		/// Creates or deletes the virtual directory under site 1 through IISVirtualRoot, and throws
		/// when it reports an error. It then runs aspnet_regiis for the matching framework if that
		/// tool exists.
		/// </summary>
		private static void DoIISApp6(string samplePath,string appPath,bool bAdd,bool bNet11,bool bCS)
		{
			string err = null;
			IISVirtualRoot vroot = new IISVirtualRoot();
			if(bAdd)vroot.Create("IIS://localhost/W3SVC/1/Root",samplePath,appPath,out err);
			else vroot.Delete("IIS://localhost/W3SVC/1/Root",samplePath,appPath,out err);
			if(err != null && err != string.Empty)throw new Exception(err);
		
			string windir = Environment.GetEnvironmentVariable("windir");
			string sysDir = Path.Combine(windir, @"Microsoft.NET\Framework\" + (bNet11 ? "v1.1.4322":"v2.0.50727"));
			string filePath = Path.Combine(sysDir, "aspnet_regiis.exe");
			if(File.Exists(filePath))
			{
				if(bAdd)
				{
					// -lv lists the ASP.NET versions registered with IIS. If the target version is
					// absent, -i installs it before the application is mapped.
					string output = RunExe(filePath,"-lv");
					if(bNet11)
					{
						if(output.IndexOf("1.1.4322") < 0)RunRegIIS(filePath, "-i");
					}
					else if(output.IndexOf("v2.0.50727") < 0)RunRegIIS(filePath, "-i");
				}

				// -s registers the script maps on the application and -k removes them; for
				// example, "-s /W3SVC/1/ROOT/EOWebDemo_CS".
				RunExe(filePath,string.Format("-{0} /W3SVC/1/ROOT/{1}",
					bAdd ? "s":"k",appPath));
			}
		}
		/// <summary>
		/// Runs the tool minimized and waits with no timeout. Unlike RunExe, it does not capture
		/// output.
		/// </summary>
		private static void RunRegIIS(string exePath, string arguments)
		{
			ProcessStartInfo procInfo = new ProcessStartInfo(exePath, arguments);
			procInfo.WindowStyle = ProcessWindowStyle.Minimized;
			Process proc = Process.Start(procInfo);
			proc.WaitForExit();
		}
		/// <summary>
		/// Returns whether the CiSvc service was running. A running service is stopped, with a wait
		/// of up to 10 seconds for the Stopped state. With restart set, Start is called whatever
		/// the earlier state was. Errors, such as the service not existing, are reported and the
		/// flag gathered so far is returned.
		/// </summary>
		private static bool StopIndexingService(bool restart)
		{
			bool bIndexing = false;
			try
			{
				ServiceController controller = new ServiceController("CiSvc");
				bIndexing = controller.Status == ServiceControllerStatus.Running;
				if(bIndexing)
				{
					controller.Stop();
					controller.WaitForStatus(ServiceControllerStatus.Stopped,new TimeSpan(0,0,0,10,0));
				}
				if(restart)controller.Start();
			}
			catch(Exception e)
			{
				OnException(e);
			}
			return bIndexing;
		}
		/// <summary>
		/// Only on install, this grants Everyone full control over the demo database, the upload,
		/// dictionary and file-explorer folders, in both the CS and VB trees, using xcacls.exe from
		/// supportDir.
		/// </summary>
		private static void SetupSample(string instDir,string sampleDir,string supportDir,bool inst,bool net11)
		{
			string dllName = "EO.Web.dll";
			string srcDll = Path.Combine(instDir,dllName);
			string csDir  = Path.Combine(sampleDir,"CS");
			string vbDir  = Path.Combine(sampleDir,"VB");

			if(inst)
			{
				string exeXCACLS = Path.Combine(supportDir,"xcacls.exe");
				AllowEveryOne(exeXCACLS,Path.Combine(csDir,"Demos\\demo.mdb"));
				AllowEveryOne(exeXCACLS,Path.Combine(vbDir,"Demos\\demo.mdb"));
				AllowEveryOne(exeXCACLS,Path.Combine(csDir,"eo_upload"));
				AllowEveryOne(exeXCACLS,Path.Combine(vbDir,"eo_upload"));
				AllowEveryOne(exeXCACLS,Path.Combine(csDir,"eo_dict\\en_US"));
				AllowEveryOne(exeXCACLS,Path.Combine(vbDir,"eo_dict\\en_US"));
				AllowEveryOne(exeXCACLS,Path.Combine(csDir,"Demos\\File Explorer\\Files"));
				AllowEveryOne(exeXCACLS,Path.Combine(vbDir,"Demos\\File Explorer\\Files"));
			}
		}

		/// <summary>
		/// /E edits the existing ACL instead of replacing it, /G grants Everyone full (F) access,
		/// and /Y suppresses the confirmation prompt. The wait is capped at 2 seconds and every
		/// failure is ignored.
		/// </summary>
		private static void AllowEveryOne(string exe,string path)
		{
			path = "\"" + path + "\"";
			string args = path + " /Y /E /G Everyone:F";
			try
			{
				ProcessStartInfo pi = new ProcessStartInfo(exe,args);
				pi.WindowStyle		= ProcessWindowStyle.Minimized;
				Process p = Process.Start(pi);
				p.WaitForExit(2000);
			}
			catch{}
		}
		/// <summary>
		/// The target is &lt;sampleDir&gt;\bin\&lt;product&gt;.dll. Install creates bin if needed
		/// and overwrites the file; removal ignores any error.
		/// </summary>
		private static void CopySampleDll(string srcDll, string sampleDir, bool inst)
		{
			string destDll = Path.Combine(Path.Combine(sampleDir, "bin"), m_Product + ".dll");
			if(inst)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(destDll));
				File.Copy(srcDll,destDll,true);
			}
			else
			{
				try{DeleteDll(destDll);}catch{}
			}
		}
		/// <summary>
		/// Removes the folder only when no files remain in it. A remaining subfolder makes
		/// Directory.Delete throw, and CopySampleDll ignores that.
		/// </summary>
		private static void DeleteDll(string dll)
		{
			File.Delete(dll);
			string sPath = Path.GetDirectoryName(dll);
			if(Directory.GetFiles(sPath,"*.*").Length == 0)
				Directory.Delete(sPath);
		}
		/// <summary>
		/// Missing files are skipped. The default product points its reference at the project's bin
		/// folder; others point at the project folder itself. The old project format is tried
		/// first, where HintPath is an attribute of Reference. If it has no match, the MSBuild
		/// format is tried, where HintPath is an element whose text is replaced.
		/// </summary>
		private static void ModifyVSProjFile(string fileName)
		{
			if(!File.Exists(fileName))return;
			string szOldContent = string.Empty;
			string dir = Path.GetDirectoryName(fileName);
			if(m_Product == "EO.Web")
				dir = Path.Combine(dir,"bin");
			using(StreamReader reader = new StreamReader(fileName))
			{
				szOldContent = reader.ReadToEnd();
				System.Xml.XmlDocument doc = new XmlDocument();
				doc.LoadXml(szOldContent);
				
				bool bIsCSV2 = false;
				XmlNodeList nl;
				if(fileName.ToLower().EndsWith(".csproj"))
					nl = doc.SelectNodes(string.Format("/VisualStudioProject/CSHARP/Build/References/Reference[@Name='{0}']",m_Product));
				else
					nl = doc.SelectNodes(string.Format("/VisualStudioProject/VisualBasic/Build/References/Reference[@Name='{0}']",m_Product));
				if(nl == null || nl.Count == 0)
				{
					System.Xml.XmlNamespaceManager namespaceManager = new XmlNamespaceManager(doc.NameTable);
					namespaceManager.AddNamespace("msb","http://schemas.microsoft.com/developer/msbuild/2003");
					nl = doc.SelectNodes(string.Format("/msb:Project/msb:ItemGroup/msb:Reference[@Include='{0}']/msb:HintPath",m_Product),namespaceManager);
					if(nl != null && nl.Count > 0)bIsCSV2 = true;
				}
				if(nl == null || nl.Count == 0)return;
				// With more than one matching reference, nothing is changed, yet the document is
				// still re-saved below.
				if(nl.Count == 1)
				{
					XmlElement ele  = (XmlElement)nl[0];
					string szNewValue = Path.Combine(dir,m_Product + ".dll");
					if(bIsCSV2)ele.InnerText = szNewValue;
					else ele.SetAttribute("HintPath",szNewValue);
				}

				StringBuilder sb = new StringBuilder();
				StringWriter sw = new StringWriter(sb);
				XmlTextWriter xWriter = new XmlTextWriter(sw);
				xWriter.Formatting = Formatting.Indented;
				doc.Save(xWriter);
				xWriter.Flush();
				sw.Flush();
				szOldContent = sb.ToString();
				// StringWriter reports UTF-16, so XmlTextWriter writes a utf-16 declaration.
				// Removing it stops the text from contradicting the encoding that StreamWriter
				// writes.
				szOldContent = szOldContent.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>",string.Empty);
			}
			// The write happens after the reader is disposed, so the file is no longer held open.
			using(StreamWriter writer = new StreamWriter(fileName))
			{
				writer.Write(szOldContent);
			}
		}
        /// <summary>
        /// Points the C# and VB web demo projects under sampleDir at the installed DLL.
        /// </summary>
        static void PreBuildSample(string sampleDir)
        {
            string dirCS = Path.Combine(sampleDir,"CS");
            string dirVB = Path.Combine(sampleDir,"VB");

            ModifyVSProjFile(Path.Combine(dirCS, "EOWebDemo.csproj"));
            ModifyVSProjFile(Path.Combine(dirVB, "EOWebDemo.vbproj"));
        }
		/// <summary>
		/// Clears the read-only bit first, because File.Delete refuses read-only files.
		/// </summary>
		static void DeleteFile(string fileName)
		{
			if(File.Exists(fileName))
			{
				FileAttributes fa = File.GetAttributes(fileName);
				fa &= ~FileAttributes.ReadOnly;
				File.SetAttributes(fileName,fa);
				File.Delete(fileName);
			}
		}
		/// <summary>
		/// Searches %USERPROFILE%\VSWebCache recursively and deletes, case-insensitively, every
		/// folder named EOWebDemo_Net11_CS or EOWebDemo_Net11_VB. An error stops the search at that
		/// level and is reported.
		/// </summary>
		static void CleanVSWebCache()
		{
			string szUserProfile = Environment.GetEnvironmentVariable("USERPROFILE");
			if(szUserProfile != null)
				CleanVSWebCache(Path.Combine(szUserProfile,"VSWebCache"));
		}
		static void CleanVSWebCache(string dir)
		{
			try
			{
				string [] arrDir = Directory.GetDirectories(dir);
				foreach(string subDir in arrDir)
				{
					string szFileName = Path.GetFileName(subDir);
					if(string.Compare(szFileName,"EOWebDemo_Net11_CS",true) == 0)
						Directory.Delete(subDir,true);
					else if(string.Compare(szFileName,"EOWebDemo_Net11_VB",true) == 0)
						Directory.Delete(subDir,true);
					else CleanVSWebCache(subDir);
				}
			}
			catch(Exception e)
			{
				OnException(e);
			}
		}
		private delegate void ReadOutputDelegate(Process p,StreamReader reader,TextWriter writer);
		static string RunExe(string path,string arguments)
		{
			string output,error;
			RunExe(path,arguments,out output,out error);
			return output;
		}
		/// <summary>
		/// Runs the executable with its own folder as the working directory and both streams
		/// redirected. Each stream is read on a separate asynchronous delegate, so a full pipe
		/// cannot stall the child. It waits for the exit and for both readers, then returns the
		/// exit code.
		/// </summary>
		static int RunExe(string path,string arguments,out string output,out string error)
		{
			Process p = new Process();
			p.StartInfo.UseShellExecute			= false;
			p.StartInfo.FileName				= path;
			p.StartInfo.WorkingDirectory        = Path.GetDirectoryName(path);
			p.StartInfo.RedirectStandardOutput	= true;
			p.StartInfo.RedirectStandardError	= true;
			p.StartInfo.Arguments				= arguments;
			StringBuilder output_output			= new StringBuilder();
			StringWriter output_writer			= new StringWriter(output_output);
			StringBuilder error_output			= new StringBuilder();
			StringWriter error_writer			= new StringWriter(error_output);
			ReadOutputDelegate del				= new ReadOutputDelegate(ReadOutput);
			del = new ReadOutputDelegate(ReadOutput);
			p.Start();

			IAsyncResult ar1 = del.BeginInvoke(p,p.StandardOutput,output_writer,
				null,null);
			IAsyncResult ar2 = del.BeginInvoke(p,p.StandardError,error_writer,
				null,null);

			p.WaitForExit();
			
			ar1.AsyncWaitHandle.WaitOne();
			ar2.AsyncWaitHandle.WaitOne();
			output_writer.Flush();
			error_writer.Flush();

			output = output_output.ToString();
			error  = error_output.ToString();

			return p.ExitCode;
		}
		/// <summary>
		/// Copies lines until end of stream. Once the exit has been seen, reading continues for at
		/// most one more second, checked between lines. For example, exit noticed at time t means
		/// lines read after t + 1 s are dropped.
		/// </summary>
		static void ReadOutput(Process p,StreamReader reader,TextWriter writer)
		{
			DateTime dtExit = DateTime.MaxValue;
			while(true)
			{
				DateTime dtCurrent = DateTime.Now;
				if(p.HasExited)
				{
					if(dtCurrent < dtExit)
						dtExit = dtCurrent;
				}
				if((dtCurrent - dtExit) > new TimeSpan(0,0,0,1,0))
					return;
				string s = reader.ReadLine();
				if(s == null)return;
				writer.WriteLine(s);
			}
		}

		#region Installing GAC
		private static int InstallGAC(string dir,string supportDir,bool net11,string version)
		{
			string targetName = net11 ? "gacutil_net11.exe":"gacutil_net20.exe";
			string targetPath = Path.Combine(supportDir,targetName);
			if(version == null)
			{
				string dllPath = Path.Combine(dir,m_Product + ".dll");
				Program.RunExe(targetPath, string.Format("/i \"{0}\"",dllPath));
			}
			else
			{
				version = version + (net11 ? ".1" : ".2");
				Program.RunExe(targetPath, string.Format("/u " + m_Product + ",Version={0}",version));
			}

			return E_OK;

		}
		#endregion
		#endregion
		
		#region WinForm
        /// <summary>
        /// Used both as the install folder name and in the registry path that CheckInstalled reads.
        /// </summary>
        static string WinFormProductName = "EO.WinForm Controls 2008.1";
		/// <summary>
		/// Reads the target version from the first line of eowinform_version.txt; a malformed line
		/// throws. It checks HKCU, and checks HKLM only when HKCU reports not installed. An older
		/// install shows a message and stops. Otherwise it fills the response-file template from
		/// winform_args.txt and runs the setup silently, waiting for it to finish.
		/// </summary>
		private static void SetupWinFormControls(string supportDir,string instDir)
		{
			Version curVersion;
			string szVersion;
			using(StreamReader reader = File.OpenText(System.IO.Path.Combine(supportDir, "eowinform_version.txt")))
			{	
				szVersion = reader.ReadLine();
				curVersion = new Version(szVersion);
			}
			int nRet = CheckInstalled(Registry.CurrentUser,curVersion);
			if(nRet == 0)return;//Installed
			if(nRet == 1)
			{
				nRet = CheckInstalled(Registry.LocalMachine,curVersion);
				if(nRet == 0)return;//Installed
			}

			if(nRet == -1)
			{
				MessageBox.Show("An old version of EO Windows Form controls is installed on your machine. If you wish to update it, please uninstall it first, then download and install the new version.");
				return;
			}

			string argument; 
			string szCompany, szName, szDir;
			string setupFile = Path.Combine(supportDir,"EOWinFormSetup.exe");
			string szWinFormArgFile = Path.Combine(supportDir, "winform_args.txt");
			using(StreamReader reader = new StreamReader(szWinFormArgFile))
			{
				szDir = reader.ReadLine();
				szName = reader.ReadLine();
				szCompany = reader.ReadLine();
			}
			// Takes the parent of the first line and appends the product folder; for example,
			// "C:\Apps\Web" becomes "C:\Apps\EO.WinForm Controls 2008.1".
			szDir = Path.GetDirectoryName(szDir);
			szDir = Path.Combine(szDir,WinFormProductName);
			string szSetupIss = Path.Combine(supportDir,"winform_install.iss");

			string szContent = null;
			using(StreamReader reader = new StreamReader(szSetupIss))
			{
				szContent = reader.ReadToEnd();
			}
			szContent = szContent.Replace("[szName]",szName);
			szContent = szContent.Replace("[szCompany]",szCompany);
			szContent = szContent.Replace("[szDir]",szDir);

			// The template is overwritten in place, so its placeholders are already replaced on
			// any later run.
			using(StreamWriter writer = new StreamWriter(szSetupIss))
			{
				writer.Write(szContent);
			}
		
			argument = string.Format("/s /f1\"{0}\" FROM_EO_WEB",szSetupIss);
			ProcessStartInfo procInfo = new ProcessStartInfo(setupFile,argument);
			Process proc = Process.Start(procInfo);
			proc.WaitForExit();
		}
		/// <summary>
		/// Returns 0 when the installed version is the same or newer, -1 when it is older, and 1
		/// when the key is absent or no subkey parses as a version. The first subkey that parses
		/// decides. Any exception yields 0, which callers treat as installed.
		/// </summary>
		private static int CheckInstalled(RegistryKey root,Version versionToBeInstalled)
		{
			RegistryKey key = null;
			try
			{
				string szSoftwarePath = string.Format(@"Software\Essential Objects\{0}\",WinFormProductName);
				key = root.OpenSubKey(szSoftwarePath);
				if(key != null)
				{
					string [] names = key.GetSubKeyNames();
				
					foreach(string subname in names)
					{
						Version versionInstalled = ParseVersion(subname);
						if(versionInstalled != null)
						{
							//Already installed
							if(CompareVersion(versionInstalled,versionToBeInstalled) < 0)
								return -1;//Has old version,exit
							else
								return 0;
						}
					}
				}
				return 1;//Not installed
			}
			catch(Exception)
			{
			}
			finally
			{
				if(key != null)key.Close();
			}
			return 0;
		}
		/// <summary>
		/// Returns null for subkey names that are not versions, so the caller can skip them.
		/// </summary>
		private static Version ParseVersion(string s)
		{
			try
			{
				return new Version(s);
			}
			catch(Exception){return null;}
		}
		/// <summary>
		/// Compares field by field. System.Version reports unset Build and Revision as -1, so 1.2
		/// sorts before 1.2.0. Example: 2008.1.0.5 against 2008.1.1 gives a Build difference of 0 −
		/// 1 = −1, which means older.
		/// </summary>
		private static int CompareVersion(Version v1,Version v2)
		{
			int n;
			n = v1.Major - v2.Major;
			if(n != 0)return n;

			n = v1.Minor - v2.Minor;
			if(n != 0)return n;

			n = v1.Build - v2.Build;
			if(n != 0)return n;

			n = v1.Revision - v2.Revision;
			return n;
		}
		#endregion
	}
}
