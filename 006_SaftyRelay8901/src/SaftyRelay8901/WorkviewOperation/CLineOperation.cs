/*
 * Builds and maintains the connection lines between module pins. A connection is made in steps:
 * SetStartPin marks the first pin, CreateNewLine makes the line module, LineMoving(Point) redraws
 * it toward the cursor, SetEndPin records the other pin, and LineConnecting registers the
 * relationship in the shared CModCollection. The two pin fields and the line field carry this
 * state between calls, and Line_Delete discards a line that was never connected.
 */
using System.Collections.Generic;
using System.Windows;
using SaftyRelay8901.Database;

namespace SaftyRelay8901.WorkviewOperation
{
    /// <summary>
    /// Line操作类
    /// </summary>
    /// 
    //这个类是用来处理Line相关操作的所有的类，Line的操作可以由按钮生成，也可以由鼠标拖动生成    

    public class CLineOperation
    {
        private CModCollection m_cModCollection;
        /// <summary>
        /// CreateNewLine must set this before LineMoving(Point) or LineConnecting runs.
        /// </summary>
        CModuleLine line = null;
        /// <summary>
        /// The in-side and out-side pins of the pending connection; SetStartPin sets at most one,
        /// and SetEndPin fills the other.
        /// </summary>
        CModuleBase.CSubInPin m_cPinIn;
        CModuleBase.CSubOutPin m_cPinOut;

        public List<Point> lPoints = new List<Point>();
        public event EventAfter_Connecting_Handler EventAfter_Connecting;
        public delegate void EventAfter_Connecting_Handler(CModuleBase cLine);
        public CLineOperation(CModCollection cModuleCollection)
        {
            this.m_cModCollection = cModuleCollection;
        }
        public void SetStartPin(CModuleBase.CSubPin cSubPin)
        {
            // Both pins are reset first, so a new start discards any pending pair, and the chosen
            // pin is flagged PreConnected. A pin of any other type leaves both null.
            m_cPinOut = null;
            m_cPinIn = null;
            if (cSubPin is CModuleBase.CSubInPin)
            {
                m_cPinIn = cSubPin as CModuleBase.CSubInPin;
                m_cPinIn.PreConnected = true;
                return;
            }
            if (cSubPin is CModuleBase.CSubOutPin)
            {
                m_cPinOut = cSubPin as CModuleBase.CSubOutPin;
                m_cPinOut.PreConnected = true;
                return;
            }
        }
        public bool SetEndPin(CModuleBase.CSubPin cSubPin)
        {
            // Fails if the start pin was of the same kind. An in-pin that is already connected
            // returns false but stays stored in m_cPinIn, while an out-pin is accepted whatever
            // its connections.
            if (cSubPin is CModuleBase.CSubInPin)
            {
                if (m_cPinIn != null)
                {
                    return false;
                }
                m_cPinIn = cSubPin as CModuleBase.CSubInPin;
                if (false == m_cPinIn.IsNetConnected)
                {
                    return true;
                }
                return false;
            }
            if (cSubPin is CModuleBase.CSubOutPin)
            {
                if (m_cPinOut != null)
                {
                    return false;
                }
                m_cPinOut = cSubPin as CModuleBase.CSubOutPin;
                return true;
            }
            return false;
        }
        public void RefreshAllLine()
        {
            foreach (CModuleBase cMod in m_cModCollection.m_listModule)
            {
                CModuleLine cMod_Line = cMod as CModuleLine;
                if (cMod_Line != null)
                {
                    cMod_Line.LineManage();
                }
            }
        }
        public void CreateNewLine()//create a new link
        {
            line = this.m_cModCollection.CreateNewModuleByClassName("CMod_Line") as CMod_Line;
        }
        public void LineMoving(Point point)
        {
            Point start;
            Point end;
            start = new Point();
            end = new Point();

            // From an out-pin the line runs from the pin to the cursor; from an in-pin it runs
            // from the cursor to the pin. If both pins are set, the in-pin branch runs last and
            // decides the result. Node size comes from the pin's parent module.
            if (m_cPinOut != null) //从FB来的线为out端口
            {
                line.Bezier.Node_height = (float)m_cPinOut.m_Parent.ActualHeight;
                line.Bezier.Node_width = (float)m_cPinOut.m_Parent.ActualWidth;  //为适应老化CFG文件中CMod_Decode模块width:60,height:30的地址译码chip改用实际宽高（90*30）
                start = new Point(m_cPinOut.Left, m_cPinOut.Top);
                end = point;
            }
            if (m_cPinIn != null)//从PORT来的线为int端口
            {
                line.Bezier.Node_height = (float)m_cPinIn.m_Parent.ActualHeight;
                line.Bezier.Node_width = (float)m_cPinIn.m_Parent.ActualWidth;  //为适应老化CFG文件中CMod_Decode模块width:60,height:30的地址译码chip改用实际宽高（90*30）
                end = new Point(m_cPinIn.Left, m_cPinIn.Top);
                start = point;
            }
            line.Bezier.GenerateLinkPath((float)start.X, (float)start.Y, (float)end.X, (float)end.Y, 1);
        }
        //每当FB改变时，都会重新计算所连线的path,通过重定位来获取与FB相连线的起始点和结束点
        public void LineMoving(CModuleBase cMod)
        {
            // Refreshes every line touching the module: the lines fed by its outputs and the lines
            // feeding its inputs.
            foreach (CModuleBase.CSubOutPin cPin in cMod.m_ListOutput)//遍历所有输出管脚
            {
                foreach (CModuleBase.CSubInPin ListPin in cPin.m_ListPinConnected)
                {
                    CModuleLine cLine = ListPin.m_Parent as CModuleLine;
                    if (cLine != null)
                    {
                        cLine.LineManage();
                    }
                }
            }
            foreach (CModuleBase.CSubInPin cPin in cMod.m_ListInput)
            {
                CModuleBase onlinemodule = cPin.GetModuleConnected();
                if (onlinemodule != null)
                {
                    CModuleLine cMod_line = onlinemodule as CModuleLine;
                    if (cMod_line != null)
                    {
                        cMod_line.LineManage();
                    }
                }
            }
        }
        public bool LineConnecting(CModuleBase cMod)//创建一条新线
        {
            // Rejects a missing pin, a link back to the same module, or an in-pin that is already
            // connected.
            if ((m_cPinOut == null) || (m_cPinIn == null))
            {
                return false;
            }
            if (m_cPinOut.m_Parent == m_cPinIn.m_Parent)
            {
                return false;
            }
            if (m_cPinIn.IsNetConnected)
            {
                return false;
            }
            try
            {
                this.m_cModCollection.CreateNewRelationship(line, m_cPinOut, m_cPinIn);
                line.LineManage();
                m_cPinOut.PreConnected = false;
                m_cPinIn.PreConnected = false;
                m_cModCollection.RefreshIndexCalculate();

                //While clicking a sensor, a link is added and other FBs could be added at the same time,
                //so if the module is a Sensor, the line config window should not pop up.
                if (cMod is CModuleBase_Sensor)
                    return true;
                EventAfter_Connecting(line);
                return true;
            }
            catch
            {
                // On any exception the PreConnected flags are cleared and false is returned; the
                // line module itself is left for Line_Delete.
                m_cPinOut.PreConnected = false;
                m_cPinIn.PreConnected = false;
                return false;
            }
        }
        public void Line_Delete()
        {
            try
            {
                // Any exception from the deletion is ignored.
                m_cModCollection.DeleteModule(line);
            }
            catch
            {
            }
        }
        //查找有无选择的管脚
        public bool IfAnyPinSelected(ref CModuleBase.CSubPin cSubPin)
        {
            cSubPin = this.m_cModCollection.GetModulePinSelected();//获取被选中的Pin个数，只有一个选中返回，其他都返回0
            if (cSubPin == null)
            {
                return false;
            }
            return true;
        }
    }
}
