/*
 * Manages a project file for the UI: open, new, save, save as and close, and it also stores the
 * dialog directories. On disk a project is the product's code name and config version plus the
 * project's own string, wrapped in a JSON shell and AES-encrypted. OpenFile reverses this and asks
 * the product manager for a matching product before handing the inner JSON to a new project. The
 * public App* methods wrap the private OpenFile, SaveFile and CloseFile, then update the shared
 * state: the current path, the title and m_OperateState, whose setter drives the Save and Save As
 * buttons and the asterisk on the title.
 */
using Newtonsoft.Json;
using SafConfig.UserManage;
using SafConfigExInterface.InterfaceProduct;
using SafConfigExInterface.InterfaceProject;
using System;
using System.Windows;
using LocalTool;
using SafConfig.ProductModel;
using LocalTool.Tools;
using System.Linq;
using SafConfig.ViewModel;
using System.IO;

namespace SafConfig.FileManage
{
	/// <summary>
	/// 提供文件的管理及重要的文件操作函数.
	/// </summary>
	public class CFileManage:LocalTool.BaseINotify.BaseModel
	{
		/// <summary>
		/// Set at construction. After a successful open or a first save, the path is recorded on
		/// its current user and the local user file is rewritten.
		/// </summary>
		private CUserManage m_cUserManage;

		/// <summary>
		/// 构造函数.
		/// </summary>
		/// <param name="cUserManage">用户信息.</param>
		public CFileManage(CUserManage cUserManage)
		{
			this.m_cUserManage = cUserManage;
			// Starting in NoFile disables both Save and Save As through the state setter. The next
			// line sets the placeholder title, which is null if the resource is not found.
			this.m_OperateState = Filestate.NoFile;
			this.m_OpenFileName = Application.Current.TryFindResource("UndefineProjectName") as string;
		}

		private string _OpenFileName = null;
		/// <summary>
		/// 控制的文件名.
		/// </summary>
		public string m_OpenFileName
		{
			get { return this._OpenFileName; }
			// The change notification lets bindings show the title, including the asterisk added
			// by the state setter.
			set { this._OpenFileName = value; this.OnPropertyChanged("m_OpenFileName"); }
		}

		/// <summary>
		/// 记录当前打开的文件名.
		/// </summary>
		public string m_StrFileName = "Undefined";

		/// <summary>
		/// 记录文件工具.
		/// </summary>
		public FileSystem fileTool = new FileSystem();
		/// <summary>
		/// 统一管理文件的工作路径,包含了.exe文件、配置文件等路径.
		/// </summary>
		public CFileDirectory fileDirectory = new CFileDirectory();

		/// <summary>
		/// 标识是否双击打开文件.
		/// </summary>
		public bool IsDoublelckOpenFile = false;

		/// <summary>
		/// 当前所控制的文件路径（含名称的绝对路径）.
		/// </summary>
		public string m_strCurrentFilepath = "";

		private bool _isEnabled_SaveFile = false;
		/// <summary>
		/// 保存按钮是否可用.
		/// </summary>
		public bool bIsEnabled_SaveFile
		{
			get { return this._isEnabled_SaveFile; }
			set { this._isEnabled_SaveFile = value; this.OnPropertyChanged("bIsEnabled_SaveFile"); }
		}

		private bool _isEnabled_SaveAsFile = true;
		/// <summary>
		/// 另存为按钮是否可用.
		/// </summary>
		public bool bIsEnabled_SaveAsFile
		{
			get { return this._isEnabled_SaveAsFile; }
			set { this._isEnabled_SaveAsFile = value; this.OnPropertyChanged("bIsEnabled_SaveAsFile"); }
		}

		/// <summary>
		/// 当前文件操作状态.
		/// </summary>
		public enum Filestate
		{
			/// <summary>
			/// 文件已经保存过了.
			/// </summary>
			HasFileSaved,
			/// <summary>
			/// 文件存在但尚未保存.
			/// </summary>
			HasFileNotSaved,
			/// <summary>
			/// 还没有打开文件.
			/// </summary>
			NoFile
		}

		private Filestate _operateState = Filestate.NoFile;
		/// <summary>
		/// 控制文件操作状态.
		/// </summary>
		public Filestate m_OperateState
		{
			get { return this._operateState; }
			set
			{
				this._operateState = value;
				// Saved leaves only Save As enabled, unsaved enables both, and no file disables
				// both.
				switch (value)
				{
					case Filestate.HasFileSaved:
						this.bIsEnabled_SaveFile = false;
						this.bIsEnabled_SaveAsFile = true;
						break;
					case Filestate.HasFileNotSaved:
						this.bIsEnabled_SaveFile = true;
						this.bIsEnabled_SaveAsFile = true;
						break;
					case Filestate.NoFile:
						this.bIsEnabled_SaveFile = false;
						this.bIsEnabled_SaveAsFile = false;
						break;
					default:
						break;
				}
				// The asterisk is removed before it is appended, so repeated HasFileNotSaved
				// assignments keep one marker: 'a.scfgx' becomes 'a.scfgx*' and stays so. Any
				// other state strips every asterisk from the title.
				if (value == Filestate.HasFileNotSaved)
				{
					if (this.m_OpenFileName != null)
					{
						this.m_OpenFileName = this.m_OpenFileName.Replace("*", string.Empty) + "*";
					}
				}
				else
				{
					if (this.m_OpenFileName != null)
					{
						this.m_OpenFileName = this.m_OpenFileName.Replace("*", string.Empty);
					}
				}
			}
		}


		/// <summary>
		/// The envelope written to disk. CodeName and ConfigVer select the product that reads the
		/// file, and Json holds the project's own serialized string.
		/// </summary>
		private class CFileJsonShell
		{
			public string CodeName = "";
			public string ConfigVer = "";
			public string Json = "";
		}

		/// <summary>
		/// open file.
		/// </summary>
		/// <param name="cProduct"> product instance</param>
		/// <param name="cProject"> project instance</param>
		/// <param name="strFilePath"> absolute path of the file</param>
		/// <param name="cProductManage"> product manager</param>
		/// <returns> succeed or not</returns>
		private bool OpenFile(ref IProduct cProduct, ref IProject cProject, ref string strFilePath, CProductManage cProductManage)
		{
			// An empty path fails at once, before the extension check or any read.
			if (strFilePath == "")
			{
				return false;
			}

			CUpdateProjectFile cUpdateProjectFile = new CUpdateProjectFile();
			// Only the .scfgx extension passes. The checker shows its own message for other
			// extensions, so none is shown here.
			if (!cUpdateProjectFile.CheckAndUpdate(strFilePath))
			{
				return false;
			}

			string strSttContent;
			CFileJsonShell cJson;
			// The directory is remembered before reading, so it is kept even when the read or
			// decryption then throws. Both failures end in the same parse-failure message.
			try
			{
				//保存文件位置
				this.fileDirectory.SaveInitialDirectory(strFilePath);
				byte[] dataContent;
				this.fileTool.ReadFile(strFilePath, out dataContent);
				strSttContent = new AESSystem().DecryptStringFromBytes_Aes(dataContent);
			}
			catch (Exception)
			{
				MessageBox.Show("文件解析失败！");
				return false;
			}
			cJson = JsonConvert.DeserializeObject<CFileJsonShell>(strSttContent);

			//实例化2个类对象
			cProduct = cProductManage.GetProductInstanceByCodeName(cJson.CodeName, cJson.ConfigVer);
			// A null product means no product matches the shell's code name and version. The main
			// window is cleared and the ref project set to null, so the caller holds no stale
			// project.
			if (cProduct == null)
			{
				//error : no current type
				//locate to start page.
				cProject = null;
				CSafConfig.m_MainWindow[0].ClearPorject();
				MessageBox.Show((Application.Current.FindResource("errNoCurrentType")) as string);
				return false;
			}
			// The current user is set on the static CSafConfig.cProduct before the project is
			// created from the local cProduct and loaded.
			CSafConfig.cProduct.SetUser(CSafConfig.cUserManage.m_cUserCurrent);//设置用户当前状态。
			cProject = cProduct.InitProject();
			// The project parses the inner JSON string from the shell. On failure, cProject keeps
			// the new, unloaded instance.
			if (!cProject.OpenProjectWithContent(cJson.Json))
			{
				MessageBox.Show((Application.Current.FindResource("errLoadProjectFail")) as string);
				return false;
			}

			// The path is recorded for the user only after a full load.
			m_cUserManage.m_cUserCurrent.SaveFilePath(strFilePath);
			m_cUserManage.WriteLocalUserFile();

			//设置软件工程标题.
			this.SetProjectName(strFilePath.Split('\\').Last());

			return true;
		}

		/// <summary>
		/// 获取通过打开对话窗打开的文件的绝对路径.
		/// </summary>
		/// <returns></returns>
		public string GetStrPathByDialog()
		{
			// The dialog starts in the remembered directory and filters to *.scfgx, labelled with
			// the CompanyName resource. The OpenProject resource is passed as the third argument.
			var strFilter = Application.Current.TryFindResource("OpenProject") as string;
			return this.fileTool.OpenFileDialog(this.fileDirectory.GetInitialDirectory(), string.Format("{0} files(*.scfgx) |*.scfgx", Application.Current.TryFindResource("CompanyName")), strFilter);
		}

		/// <summary>
		/// 通过指定的路径打开文件.
		/// </summary>
		/// <param name="cProduct"> product instance </param>
		/// <param name="cProject"> project instance </param>
		/// <param name="strFilePath"> aboslute path of the file.</param>
		/// <param name="cProductManage"> product manager</param>
		/// <returns></returns>
		public bool AppOpenFile(ref IProduct cProduct, ref IProject cProject, string strFilePath, CProductManage cProductManage)
		{
			//重置打开的文件路径存储.
			this.m_strCurrentFilepath = "";
			//标题重置,变成打开/创建软件工程.
			this.SetProjectName("");

			// Path and title are reset first, so a failed open leaves no stale path. On success
			// the title is set again to the last path segment, and HasFileSaved strips any
			// asterisk.
			if (this.OpenFile(ref cProduct, ref cProject, ref strFilePath, cProductManage))
			{
				//记录打开的文件路径.
				this.m_strCurrentFilepath = strFilePath;

				//设置软件工程标题.
				this.SetProjectName(strFilePath.Split('\\').Last());

				this.m_OperateState = Filestate.HasFileSaved;
				return true;
			}
			return false;

		}
		/// <summary>
		/// 保存文件
		/// </summary>
		/// <param name="cProject"> project instance</param>
		public void AppSaveFile(IProject cProject)
		{
			// Passing the field by ref lets SaveFile fill m_strCurrentFilepath when a never-saved
			// project goes through the save dialog.
			if (this.SaveFile(cProject, ref this.m_strCurrentFilepath))
			{
				this.m_OperateState = Filestate.HasFileSaved;
			}
		}
		/// <summary>
		/// 新建一个文件(文件尚未保存).
		/// </summary>
		/// <param name="cProduct"> product instance</param>
		/// <returns> product instance</returns>
		public IProject AppNewProject(IProduct cProduct)
		{
			//设置软件工程标题.
			this.SetProjectName(Application.Current.TryFindResource("UndefineProjectName") as string);

			// A new project starts in HasFileSaved, so Save is disabled and Save As is enabled.
			this.m_OperateState = Filestate.HasFileSaved;

			return cProduct.InitProject();
		}

		/// <summary>
		/// 文件另存为.
		/// </summary>
		/// <param name="cProject"> project instance</param>
		public void AppSaveAsFile(IProject cProject)
		{
			// The empty path forces SaveFile to show the save dialog. The chosen path replaces the
			// current path only when the write returns true.
			string strFilePath = "";
			if (this.SaveFile(cProject, ref strFilePath))
			{
				this.m_strCurrentFilepath = strFilePath;
				this.m_OperateState = Filestate.HasFileSaved;
			}
		}

		/// <summary>
		/// 关闭文件.
		/// </summary>
		/// <param name="cProject"> project instance</param>
		/// <returns></returns>
		public bool AppCloseFile(ref IProject cProject)
		{
			// Only a successful close clears the path, title and state. If the user cancels or the
			// save fails, everything stays as it was.
			if (this.CloseFile(ref cProject))
			{
				//重置打开的文件路径存储.
				this.m_strCurrentFilepath = "";
				//标题重置,变成打开/创建软件工程.
				this.SetProjectName("");

				this.m_OperateState = Filestate.NoFile;

				return true;
			}
			return false;
		}

		/// <summary>
		/// 关闭文件的内部操作.
		/// </summary>
		/// <param name="cProject"> project instance</param>
		/// <returns></returns>
		private bool CloseFile(ref IProject cProject)
		{
			// No open project counts as closed.
			if (cProject == null)
			{
				return true;
			}

			//1.判断当前文件是否保存.
			if (this.m_OperateState == Filestate.HasFileNotSaved)
			{
				//询问用户是否保存当前的文件.
				var mymsgbox = new MessageWindow((Application.Current.TryFindResource("Warning")) as string,
					(Application.Current.TryFindResource("NotYetSave")) as string,
					(Application.Current.TryFindResource("Yes")) as string,
					(Application.Current.TryFindResource("No")) as string,
					(Application.Current.TryFindResource("Cancel")) as string);
				// OK saves first, using the dialog if the project has no path yet. Cancel aborts,
				// and any other result closes without saving.
				if (mymsgbox.MessageBoxResult == MessageBoxResult.OK)
				{
					// Cancelling the save dialog also makes SaveFile return false, so this shows
					// the save-failure message and keeps the project open.
					if (this.SaveFile(cProject, ref this.m_strCurrentFilepath) == false)
					{
						MessageBox.Show((Application.Current.TryFindResource("errSaveFail")) as string);
						return false;
					}
				}
				else if (mymsgbox.MessageBoxResult == MessageBoxResult.Cancel)
				{
					return false;
				}
			}
			cProject.CloseProject();
			return true;
		}

		/// <summary>
		/// 保存当前的文件的内部操作.
		/// </summary>
		/// <param name="cProject"> project instance</param>
		/// <param name="strFilePath"> absolute path of the file</param>
		/// <returns></returns>
		private bool SaveFile(IProject cProject, ref string strFilePath)
		{
			// A missing project reports success, so AppSaveFile and AppSaveAsFile still set
			// HasFileSaved.
			if (cProject == null)
			{
				//error : no current instance.
				return true;
			}

			// An empty path means the project was never saved. The dialog result is written back
			// through ref, and a non-empty choice also sets the title and records the path for the
			// user.
			if (strFilePath == "")//表示new.
			{
				var strFilter = Application.Current.TryFindResource("SaveProject") as string;
				strFilePath = this.fileTool.SaveFileDialog(this.fileDirectory.GetInitialDirectory(), string.Format("{0} files(*.scfgx) |*.scfgx", Application.Current.TryFindResource("CompanyName")), strFilter);
				if (strFilePath != "")
				{
					// The name is the part after the last backslash: 'C:\p\a.scfgx' gives
					// 'a.scfgx'.
					this.m_StrFileName = strFilePath.Split('\\').Last();
					this.SetProjectName(this.m_StrFileName);
					this.m_cUserManage.m_cUserCurrent.SaveFilePath(strFilePath);
					this.m_cUserManage.WriteLocalUserFile();
				}
			}
			//save
			if (strFilePath != "")
			{
				//保存文件位置
				this.fileDirectory.SaveInitialDirectory(strFilePath);
				string strContent = cProject.TransToString();

				//add version information.
				CFileJsonShell cJson = new CFileJsonShell()
				{
					CodeName = CSafConfig.cProduct.m_CodeName,
					ConfigVer = CSafConfig.cProduct.m_ConfigVer,
					Json = strContent
				};
				// The shell takes code name and version from the static CSafConfig.cProduct.
				// OpenFile uses those two values to find the product again.
				strContent = JsonConvert.SerializeObject(cJson);

				// This mirrors the decryption in OpenFile, which builds its own new AESSystem, so
				// both sides rely on matching settings in that class.
				byte[] dataContent = new AESSystem().EncryptStringToBytes_Aes(strContent);

				// Write errors are not caught here and reach the caller.
				this.fileTool.WriteFile(strFilePath, dataContent, dataContent.Length);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 保存所有配置文件的存放路径.
		/// </summary>
		/// <returns></returns>
		public bool SaveDirectorys()
		{
			try
			{
				// Settings go to Json\Config.json under the process's current working directory.
				// Any exception is turned into false.
				this.fileTool.WriteFile(Directory.GetCurrentDirectory() + "\\Json" + "\\Config.json", JsonConvert.SerializeObject(this.fileDirectory));
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// 打开所有配置文件.
		/// </summary>
		/// <returns></returns>
		public bool OpenDirectorys()
		{
			try
			{
				string strContent = "";
				this.fileTool.ReadFile(Directory.GetCurrentDirectory() + "\\Json" + "\\Config.json", ref strContent);
				// Empty content keeps the existing CFileDirectory. Non-empty content replaces the
				// whole object.
				if (strContent != "")
				{
					this.fileDirectory = JsonConvert.DeserializeObject<CFileDirectory>(strContent);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// 设置软件工程文件名.
		/// </summary>
		/// <param name="strFileName"> file name </param>
		public void SetProjectName(string strFileName)
		{
			// This goes through the property, so the change is announced. The asterisk is added or
			// removed only by the state setter, so a name set after HasFileNotSaved has no marker.
			this.m_OpenFileName = strFileName;
		}


		/// <summary>
		/// 负责文件自动更新.
		/// </summary>
		class CUpdateProjectFile
		{
			public FileSystem fileTool = new FileSystem();
			/// <summary>
			/// The extension is the text after the last dot: 'a.b.scfgx' gives 'scfgx'. Only an
			/// exact lowercase 'scfgx' passes. 'scfg' gets an incompatibility message and anything
			/// else an unrecognised-extension message, and both return false. A path made only of
			/// dots yields no parts, so Last throws and the catch rethrows it.
			/// </summary>
			public bool CheckAndUpdate(string strFilePath)
			{
				try
				{
					//文件后缀检测.
					string strEx = strFilePath.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries).Last();
					if (strEx == null)
					{
						MessageBox.Show("(*)该文件扩展名无法识别。");
						return false;
					}

					if (strEx == "scfgx")
					{
						return true;
					}
					else if (strEx == "scfg")
					{
						MessageBox.Show("(*)该文件为旧版软件工程文件，与当前版本不兼容。");
					}
					else
					{
						MessageBox.Show("(*)该文件扩展名无法识别。");
					}
					return false;
				}
				catch (Exception)
				{
					throw;
				}
			}

		}
	}
}
