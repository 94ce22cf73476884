/*
 * Builds connection lines between module pins in the shared CModCollection. A connection takes
 * several calls: SetStartPin marks the pin the user began on, and CreateNewLine makes the line
 * module. LineMoving(Point) then redraws its Bezier path to the cursor, SetEndPin records the
 * opposite pin, and LineConnecting registers the relationship, or Line_Delete discards the line.
 * The two pins and the line in progress live in fields shared by these calls.
 */
using SaftyRelay8903.Database;
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8903.WorkviewOperation
{ 
    public class CLineOperation
    {
        public List<Point> lPoints = new List<Point>();
        private CModCollection m_cModCollection;
        private CModuleLine line;

        public CLineOperation(CModCollection cModuleCollection)
        { 
            m_cModCollection = cModuleCollection;
        }

        public delegate void EventAfter_Connecting_Handler(CModuleBase cLine);
        public event EventAfter_Connecting_Handler EventAfter_Connecting;
    
        /// <summary>
        /// A connection needs one in-pin and one out-pin; SetStartPin sets whichever the user
        /// started from, and SetEndPin sets the other.
        /// </summary>
        private CModuleBase.CSubInPin m_cPinIn;
        private CModuleBase.CSubOutPin m_cPinOut;


       
        /// <summary>
        /// Clears both pins first so that pins from an earlier attempt do not carry over, then
        /// stores the given pin and flags it PreConnected. Any other pin type leaves both fields
        /// null.
        /// </summary>
        public void SetStartPin(CModuleBase.CSubPin cSubPin)
        {
            m_cPinOut = null;
            m_cPinIn = null;

            if (cSubPin as CModuleBase.CSubInPin != null)
            {
                m_cPinIn = cSubPin as CModuleBase.CSubInPin;
                m_cPinIn.PreConnected = true;

            }
            else if (cSubPin as CModuleBase.CSubOutPin != null)
            {
                m_cPinOut = (cSubPin as CModuleBase.CSubOutPin);
                m_cPinOut.PreConnected = true;
            }
     }

        /// <summary>
        /// Accepts only the pin kind missing from the start, so dropping on an in-pin after
        /// starting from an in-pin returns false. An in-pin that is already net-connected is still
        /// stored but reported as false.
        /// </summary>
        public bool SetEndPin(CModuleBase.CSubPin cSubPin)
        {
            if (cSubPin as CModuleBase.CSubInPin != null)
            {
                if (m_cPinIn != null)
                {
                    return false;
                }

                m_cPinIn = (cSubPin as CModuleBase.CSubInPin);

                if (m_cPinIn.IsNetConnected)
                {
                    return false;
                }
                return true;

            }
            else if (cSubPin as CModuleBase.CSubOutPin != null)
            {
                if (m_cPinOut != null)
                {
                    return false;
                }
                m_cPinOut = (cSubPin as CModuleBase.CSubOutPin);
                return true;
            }

            return false;

        }

        public void RefreshAllLine()
        {
            foreach (CModuleBase item in m_cModCollection.m_listModule)
            {
                CModuleLine _item = item as CModuleLine;
                if (_item != null)
                {
                    _item.LineManage();
                }
            }
        }
        /// <summary>
        /// The created module is cast with as, so line is null if the collection returns something
        /// other than CMod_Line.
        /// </summary>
        public void CreateNewLine()
        {
            line = (m_cModCollection.CreateNewModuleByClassName("CMod_Line")) as CMod_Line;
        }

        /// <summary>
        /// Starting from an out-pin, the curve runs from that pin to the cursor; starting from an
        /// in-pin, it runs from the cursor to the pin, so the path always goes from the out side to
        /// the in side. Node sizes come from the pin's parent module.
        /// </summary>
        public void LineMoving(Point point)
        {
            Point from;
            from = new Point();
            Point to;
            to = new Point();

            if (m_cPinOut != null)
            {
                line.Bezier.Node_height = (float)m_cPinOut.m_Parent.ActualHeight;
                line.Bezier.Node_width = (float)m_cPinOut.m_Parent.ActualWidth;

                from = new Point(m_cPinOut.Left, m_cPinOut.Top);
                to = point;
            }

            if (m_cPinIn != null)
            {
                line.Bezier.Node_height = (float)m_cPinIn.m_Parent.ActualHeight;
                line.Bezier.Node_width = (float)m_cPinIn.m_Parent.ActualWidth;

                to = new Point(m_cPinIn.Left, m_cPinIn.Top);
                from = point;
            }
            line.Bezier.GenerateLinkPath((float)from.X, (float)from.Y, (float)to.X, (float)to.Y, 1);
        }

        /// <summary>
        /// Redraws every line attached to cMod after it moves: outgoing lines through each output's
        /// connected pins, incoming lines through each input's connected module.
        /// </summary>
        public void LineMoving(CModuleBase cMod)
        {
            foreach (var _item in cMod.m_ListOutput)
            {
                foreach (var __item in _item.m_ListPinConnected)
                {
                    CModuleLine line = __item.m_Parent as CModuleLine;
                    if (line != null)
                    {
                        line.LineManage();
                    }

                }
            }

            foreach (var _item in cMod.m_ListInput)
            {
                CModuleBase lineModule = _item.GetModuleConnected();
                if (lineModule != null)
                {
                    CModuleLine line = lineModule as CModuleLine;
                    if (line != null)
                    {
                        line.LineManage();
                    }
                }
            }
        }

        /// <summary>
        /// Refuses when a pin is missing, both pins share a module, the in-pin already has a net,
        /// or a CMod_Linearization_Current out-pin is already connected. On success the line is
        /// drawn, PreConnected flags are cleared and indices refreshed. EventAfter_Connecting fires
        /// only when cMod is neither a sensor nor an executor. If any step throws, the flags are
        /// cleared and false is returned.
        /// </summary>
        public bool LineConnecting(CModuleBase cMod)
        {
            if (m_cPinOut == null || m_cPinIn == null)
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
            if (m_cPinOut.m_Parent as CMod_Linearization_Current != null && m_cPinOut.IsNetConnected)
            {
                return false;
            }
            try
            {
                m_cModCollection.CreateNewRelationship(line, m_cPinOut, m_cPinIn);
                
                line.LineManage();
                m_cPinOut.PreConnected = false;
                m_cPinIn.PreConnected = false;
                m_cModCollection.RefreshIndexCalculate();
                if (cMod as CModuleBase_Sensor != null || cMod as CModuleBase_Executor != null)
                {
                    return true;

                }
                EventAfter_Connecting(line);

                return true;
            }
            catch
            {
                m_cPinOut.PreConnected = false;
                m_cPinIn.PreConnected = false;
                return false;
            }
        }


        /// <summary>
        /// Removes the line in progress from the collection; any exception is swallowed.
        /// </summary>
        public void Line_Delete()
        {
            try
            {
                m_cModCollection.DeleteModule(line);
             
            }
            catch
            {

            }
                
                
        }

        /// <summary>
        /// cSubPin receives the collection's selected pin, possibly null, and the result only says
        /// whether it is non-null.
        /// </summary>
        public bool IfAnyPinSelected(ref CModuleBase.CSubPin cSubPin)
        {

            cSubPin = m_cModCollection.GetModulePinSelected();
            if (cSubPin == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
