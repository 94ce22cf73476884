namespace SaftyRelay8903.Database
{
    using CLib;

    /// <summary>
    /// Class CMod_ExecutorRelay.
    /// </summary>
    public class CMod_ExecutorRelay : CModuleExecutor
    {
        /// <summary>
        /// The m no channel
        /// </summary>
        public int m_NoChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CMod_ExecutorRelay"/> class.
        /// </summary>
        public CMod_ExecutorRelay()
        {
          
            m_TypeName = "CMod_ExecutorRelay";
            // FindResource throws if the key is missing; "as string" gives null if the resource is
            // not a string.
            m_DisplayName = this.FindResource("Mod_DisplayName_ExecutorRelay") as string;
            // Type code 201; the other executors shown use 202, 203 and 204, so keep it distinct.
            m_TypeCode = 201;
            m_BottomTitlevalue = null;
         
            // Both lists hold a single boolean pin starting at false, unlike the analog executors'
            // float pin.
            PinInitData(
                new System.Collections.Generic.List<CPinInit>{
                new CPinInit(){cValue=new CValue(){objValue=false,type=CValue.eValueType.eBoolean } }
                },
                new System.Collections.Generic.List<CPinInit>{
                new CPinInit(){cValue=new CValue(){objValue=false,type=CValue.eValueType.eBoolean } }
            }
            );
        }
    }
}
