/*
 * Contract for a plug-in project. It converts its content to and from a string, supplies the three
 * UI areas the host shows, and says whether open, save, save-as and close are allowed, filling in
 * a reason when they are not.
 */
using LocalTool.BaseINotify;
using System;
using System.Windows.Controls;

namespace SafConfigExInterface.InterfaceProject
{
    /// <summary>
    /// 插件提供给主程序的工程
    /// </summary>
    public interface IProject
    {
        string TransToString();

        bool OpenProjectWithContent(string strContent);

        void CloseProject();

        UserControl GetItem_ToolBarOperate();

        UserControl GetItem_ToolBarProject();

        UserControl GetItem_MainArea();

        bool IfAllowed_OpenFile(ref string strRes);

        bool IfAllowed_SaveFile(ref string strRes);

        bool IfAllowed_SaveAsFile(ref string strRes);

        bool IfAllowed_CloseFile(ref string strRes);

        event EventHandler<BaseEventArgs> OnProjectContentChanged;
    }
}
