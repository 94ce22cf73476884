namespace SaftyRelay8903.Database
{
    using CLib;

    /// <summary>
    /// Class CMod_ExecutorAnalogVoltage.
    /// </summary>
    public class CMod_ExecutorAnalogVoltage : CModuleExecutor
    {
        /// <summary>
        /// The m no channel
        /// </summary>
        public int m_NoChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CMod_ExecutorAnalogVoltage"/> class.
        /// </summary>
        public CMod_ExecutorAnalogVoltage()
        {
            m_TypeName = "CMod_ExecutorAnalogVoltage";
            // FindResource throws if the key is missing; "as string" gives null if the resource is
            // not a string.
            m_DisplayName = this.FindResource("Mod_DisplayName_ExecutorAnalogVoltage") as string;
            m_BottomTitlevalue = null;

            // Type code 204; the other executors shown use 201, 202 and 203, so keep it distinct.
            m_TypeCode = 204;
            // Same pin layout as the current executor: one float pin at 0, then one boolean pin at
            // false.
            PinInitData(new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=0f,type=CValue.eValueType.eFloat32_t} }           
            },
            new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=false,type=CValue.eValueType.eBoolean } }
            }
            );
        }
    }
}
