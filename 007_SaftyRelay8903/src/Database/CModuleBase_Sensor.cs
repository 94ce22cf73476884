namespace SaftyRelay8903.Database
{
    using System.Linq;
    using System.Windows.Media;

    /// <summary>
    /// Class CModuleBase_Sensor.
    /// </summary>
    public class CModuleBase_Sensor : CModuleBase
    {
        /// <summary>
        /// The m cport information
        /// </summary>
        public CPortInformation m_cPortInformation = new CPortInformation();

        /// <summary>
        /// The _drawing
        /// </summary>
        private DrawingImage _drawing;

        /// <summary>
        /// Class CSubOutPin_Sensor.
        /// Implements the <see cref="Database.CModuleBase.CSubOutPin" />
        /// </summary>
        /// <seealso cref="Database.CModuleBase.CSubOutPin" />
        public class CSubOutPin_Sensor : CSubOutPin
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CSubOutPin_Sensor"/> class.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="index">The index.</param>
            public CSubOutPin_Sensor(CModuleBase parent, int index)
                : base(parent, index)
            {
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <returns>CModuleBase.CValue.</returns>
            public override CValue GetValue()
            {
                // Output pins hand back their stored value; Function writes it on each scan.
                return m_Value;
            }
        }

        /// <summary>
        /// Class CSubInPin_Sensor.
        /// Implements the <see cref="Database.CModuleBase.CSubInPin" />
        /// </summary>
        /// <seealso cref="Database.CModuleBase.CSubInPin" />
        public class CSubInPin_Sensor : CSubInPin
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CSubInPin_Sensor"/> class.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="index">The index.</param>
            public CSubInPin_Sensor(CModuleBase parent, int index)
                : base(parent, index)
            {
            }

            /// <summary>
            /// Gets the value.
            /// </summary>
            /// <returns>CModuleBase.CValue.</returns>
            public override CValue GetValue()
            {
                // An unwired input yields null rather than a default, so every caller has to test
                // for it.
                if (m_cPinConnected == null)
                {
                    return null;
                }

                CValue cValue = m_cPinConnected.GetValue();

                // Only the payload is copied, so this pin keeps its own CValue object and its own
                // type.
                m_Value.objValue = cValue.objValue;
                return m_Value;
            }
        }

        /// <summary>
        /// Deletes the relationship.
        /// </summary>
        /// <returns>List&lt;CModuleBase&gt;.</returns>
        public override System.Collections.Generic.List<CModuleBase> DeleteRelationship()
        {
            // Collects every line detached on either side, then this module, so the caller gets
            // all affected modules.
            System.Collections.Generic.List<CModuleBase> listModule = new System.Collections.Generic.List<CModuleBase>();

            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                var module = m_ListInput[i].GetModuleConnected();
                if (module != null)
                {
                    // Only CModuleLine neighbours are detached; any other connected module is left
                    // alone.
                    var line = module as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.DeleteRelationship_Input();
                        // There is no duplicate check: a line reached from two pins is added
                        // twice.
                        listModule.Add(line);
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    // For outputs, the line is found as the parent of each connected pin.
                    var line = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.DeleteRelationship_Output();
                        listModule.Add(line);
                    }
                }
            }

            // This module is always the last entry.
            listModule.Add(this);
            return listModule;
        }

        /// <summary>
        /// Recovers the relationship.
        /// </summary>
        /// <returns>List&lt;CModuleBase&gt;.</returns>
        public override System.Collections.Generic.List<CModuleBase> RecoverRelationship()
        {
            // Walks the same pins in the same order as DeleteRelationship and returns the same
            // shape of list.
            System.Collections.Generic.List<CModuleBase> listModule = new System.Collections.Generic.List<CModuleBase>();

            for (int i = 0; i < m_ListInput.Count(); i++)
            {
                var module = m_ListInput[i].GetModuleConnected();
                if (module != null)
                {
                    var line = module as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.RecoverRelationshop_Input();
                        listModule.Add(line);
                    }
                }
            }

            for (int i = 0; i < m_ListOutput.Count; i++)
            {
                for (int j = 0; j < m_ListOutput[i].m_ListPinConnected.Count(); j++)
                {
                    var line = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CLib.CModuleLine;
                    if (line != null)
                    {
                        line.RecoverRelationshop_Output();
                        listModule.Add(line);
                    }
                }
            }

            listModule.Add(this);
            return listModule;
        }

        /// <summary>
        /// Functions the specified time SCAN.
        /// </summary>
        /// <param name="time_ms">The time scan.</param>
        public override void Function(int time_ms)
        {
            // Only input 0 is read; when it is unwired, the output keeps its previous value.
            CValue cValueIn = m_ListInput[0].GetValue();
            if (cValueIn == null)
            {
                return;
            }


            // Pass-through of the payload only; the output's value type is not changed.
            m_ListOutput[0].m_Value.objValue = cValueIn.objValue;
        }

        /// <summary>
        /// Values the initialize.
        /// </summary>
        public override void ValueInit()
        {
            // Reset to false whatever type the output pin holds.
            m_ListOutput[0].m_Value.objValue = false;
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public override void GetPosition(ref double x, ref double y)
        {
            x = Left;
            y = Top;
        }

        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public override void SetPosition(double x, double y)
        {
            double oldLeft = Left;
            double oldTop = Top;
            // If setting either coordinate throws, both go back to their old values.
            try
            {            
                Left = x;
                Top = y;         
            }
            catch
            {
                Left = oldLeft;
                Top = oldTop;
            }
        }

        /// <summary>
        /// News the sub in pin.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>CModuleBase.CSubInPin.</returns>
        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_Sensor(this, index);
        }

        /// <summary>
        /// News the sub out pin.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>CModuleBase.CSubOutPin.</returns>
        public override CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_Sensor(this, index);
        }

        /// <summary>
        /// Selfs the check.
        /// </summary>
        /// <param name="listCheckRes">The list check res.</param>
        public override void SelfCheck(ref System.Collections.Generic.List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
        }

        /// <summary>
        /// Sets the input port parameter.
        /// </summary>
        /// <param name="cValue">The c value.</param>
        public void SetInputPortParam(CValue cValue)
        {
            try
            {
                // Two steps upstream: the module wired to input 0, then the source of that
                // module's input 0.
                var pFrontModel = m_ListInput[0].GetModuleConnected();
                if (pFrontModel == null)
                {
                    return;
                }

                if(pFrontModel.m_ListInput[0].m_cPinConnected == null)
                {
                    return;
                }

                // sourceValue is the same object as the source pin's m_Value, so writing into it
                // changes the source pin too.
                var sourceValue = pFrontModel.m_ListInput[0].m_cPinConnected.m_Value;
                sourceValue.objValue = cValue.objValue;
                // After this, the front module's input pin and its source share one CValue object.
                pFrontModel.m_ListInput[0].m_Value = sourceValue;
            }
            catch(System.Exception)
            {              
            }
        }
    }
}
