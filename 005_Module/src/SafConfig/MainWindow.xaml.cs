/*
 * Hosts one plug-in project at a time. The start page lists product series, and choosing a product
 * creates a project whose toolbars and main area replace the start page. New, Open, Save, Save As
 * and Close first ask the project whether the action is allowed, showing its reason if not, then
 * hand the file work to CFileManage. ShowProject and ClearPorject switch between the project view
 * and the start page, attaching and detaching the handler that marks the file unsaved.
 */
using LocalTool.BaseINotify;
using LocalTool.ResourceDictionary;
using SafConfig.FileManage;
using SafConfig.ODM_Info;
using SafConfig.ProductModel;
using SafConfig.UserManage;
using SafConfig.ViewModel;
using SafConfigExInterface.InterfaceProject;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SafConfig
{
    /// <summary>
    /// 主窗口: 产品列表 (起始页), 工程的新建、打开、保存、另存为和关闭.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Matches the IfAllowed_* methods of IProject, so Allowed can test any of them the same
        /// way.
        /// </summary>
        private delegate bool IfAllowed(ref string strRes);

        private COdmCfgInfo m_cOdmCfgInfo;

        private CProductManage m_cProductManage;

        private CFileManage m_cFileManage;

        /// <summary>
        /// 当前工程, 无工程时为 null.
        /// </summary>
        private IProject m_cProject;

        public MainWindow()
        {
            InitializeComponent();
            CSafConfig.m_MainWindow[0] = this;

            this.m_cOdmCfgInfo = new COdmCfgInfo();
            ThemesController.language = ThemesController.Language.US;
            // The user manager must exist before CFileManage, which receives it in its
            // constructor.
            CSafConfig.cUserManage = new CUserManage();
            this.m_cFileManage = new CFileManage(CSafConfig.cUserManage);
            // Paired with SaveDirectorys, which runs in Window_Closing.
            this.m_cFileManage.OpenDirectorys();
            this.m_cProductManage = new CProductManage();

            // The window binds to CFileManage, so the title follows its m_OpenFileName.
            this.DataContext = this.m_cFileManage;
            // For example, version 1.0 and file a.cfg give the title "SafConfig 1.0 - a.cfg".
            this.SetBinding(TitleProperty, new Binding("m_OpenFileName") { StringFormat = "SafConfig " + this.m_cOdmCfgInfo.m_cInfo.Version + " - {0}" });
            this.m_TextCopyRight.Text = this.m_cOdmCfgInfo.m_cInfo.SoftwareCopyRight;
            this.ShowSeries();
        }

        /// <summary>
        /// 起始页: 各系列及其产品, 点选产品即新建工程.
        /// </summary>
        private void ShowSeries()
        {
            // Each series becomes a column 200 wide holding its image, its name and one button per
            // product.
            foreach (CProductManage.ItemSeries series in this.m_cProductManage.cSeries.listSeries)
            {
                StackPanel panel = new StackPanel() { Width = 200, Margin = new Thickness(10) };
                panel.Children.Add(new Image() { Source = series.ProductsImage, Height = 120 });
                panel.Children.Add(new TextBlock() { Text = series.strSeriesNameDisplay });
                foreach (CProductManage.ItemProduct item in series.listProducts)
                {
                    // The product item travels in Tag, so one click handler serves every button.
                    Button button = new Button() { Content = item.strNameDisplay, Tag = item };
                    button.Click += this.BtnProduct_Click;
                    panel.Children.Add(button);
                }
                this.m_PanelSeries.Children.Add(panel);
            }
        }

        private void BtnProduct_Click(object sender, RoutedEventArgs e)
        {
            CSafConfig.cProduct = this.m_cProductManage.GetProductInstanceByCodeName((CProductManage.ItemProduct)((Button)sender).Tag);
            // The current user is set on the product before a project is created from it.
            CSafConfig.cProduct.SetUser(CSafConfig.cUserManage.m_cUserCurrent);
            this.m_cProject = this.m_cFileManage.AppNewProject(CSafConfig.cProduct);
            this.ShowProject();
        }

        /// <summary>
        /// 显示当前工程的工具栏和主区域.
        /// </summary>
        private void ShowProject()
        {
            // ClearPorject removes this handler again; a project shown twice without clearing
            // would receive it twice.
            this.m_cProject.OnProjectContentChanged += this.Project_OnProjectContentChanged;
            this.m_ToolBarProject.Content = this.m_cProject.GetItem_ToolBarProject();
            this.m_ToolBarOperate.Content = this.m_cProject.GetItem_ToolBarOperate();
            this.m_MainArea.Content = this.m_cProject.GetItem_MainArea();
            this.m_StartPage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 移除工程, 回到起始页.
        /// </summary>
        public void ClearPorject()
        {
            if (this.m_cProject != null)
            {
                this.m_cProject.OnProjectContentChanged -= this.Project_OnProjectContentChanged;
                this.m_cProject = null;
            }
            this.m_ToolBarProject.Content = null;
            this.m_ToolBarOperate.Content = null;
            this.m_MainArea.Content = null;
            this.m_StartPage.Visibility = Visibility.Visible;
        }

        private void Project_OnProjectContentChanged(object sender, BaseEventArgs e)
        {
            // Any content change from the project marks the open file as unsaved.
            this.m_cFileManage.m_OperateState = CFileManage.Filestate.HasFileNotSaved;
        }

        /// <summary>
        /// 工程是否允许该操作, 不允许时显示原因.
        /// </summary>
        private bool Allowed(IfAllowed ifAllowed)
        {
            string strRes = "";
            // The project fills strRes only when it refuses; the empty string is just the starting
            // value.
            if (ifAllowed(ref strRes))
            {
                return true;
            }
            MessageBox.Show(strRes);
            return false;
        }

        /// <summary>
        /// 关闭当前工程 (未保存时询问), 回到起始页.
        /// </summary>
        private bool CloseProjectFile()
        {
            if (this.m_cProject == null)
            {
                return true;
            }
            // Both the project and CFileManage can refuse. AppCloseFile takes m_cProject by
            // reference, and ClearPorject runs only when both agree.
            if (!this.Allowed(this.m_cProject.IfAllowed_CloseFile) || !this.m_cFileManage.AppCloseFile(ref this.m_cProject))
            {
                return false;
            }
            this.ClearPorject();
            return true;
        }

        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            // New only closes the current project; the start page then offers products for a new
            // one.
            this.CloseProjectFile();
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            // With no project there is nothing to ask, so the dialog opens directly.
            if (this.m_cProject != null && !this.Allowed(this.m_cProject.IfAllowed_OpenFile))
            {
                return;
            }
            string strFilePath = this.m_cFileManage.GetStrPathByDialog();
            // The file is picked before closing, so cancelling the dialog keeps the current
            // project; a refused close also stops the open.
            if (strFilePath == "" || !this.CloseProjectFile())
            {
                return;
            }
            // AppOpenFile can set both the product and the project through its ref arguments. On
            // failure the window returns to the start page.
            if (this.m_cFileManage.AppOpenFile(ref CSafConfig.cProduct, ref this.m_cProject, strFilePath, this.m_cProductManage))
            {
                this.ShowProject();
            }
            else
            {
                this.ClearPorject();
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Without a project, Save does nothing.
            if (this.m_cProject != null && this.Allowed(this.m_cProject.IfAllowed_SaveFile))
            {
                this.m_cFileManage.AppSaveFile(this.m_cProject);
            }
        }

        private void BtnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_cProject != null && this.Allowed(this.m_cProject.IfAllowed_SaveAsFile))
            {
                this.m_cFileManage.AppSaveAsFile(this.m_cProject);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseProjectFile();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!this.CloseProjectFile())
            {
                // Cancelling the Closing event keeps the window open when the project cannot be
                // closed.
                e.Cancel = true;
                return;
            }
            // Folder settings are saved only when the window really closes.
            this.m_cFileManage.SaveDirectorys();
        }
    }
}
