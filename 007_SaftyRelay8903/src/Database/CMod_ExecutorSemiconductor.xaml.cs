namespace SaftyRelay8903.Database
{
    using CLib;

    /// <summary>
    /// Class CMod_ExecutorSemiconductor.
    /// </summary>
    public class CMod_ExecutorSemiconductor : CModuleExecutor
    {
        /// <summary>
        /// The m no channel
        /// </summary>
        public int m_NoChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CMod_ExecutorSemiconductor"/> class.
        /// </summary>
        public CMod_ExecutorSemiconductor()
        {
            m_TypeName = "CMod_ExecutorSemiconductor";
            // FindResource throws if the key is missing; "as string" gives null if the resource is
            // not a string.
            m_DisplayName = this.FindResource("Mod_DisplayName_ExecutorSemiconductor") as string;
            m_BottomTitlevalue = null;
            // Type code 202; PortInit tests for this class to hide Feet2 and Feet3.
            m_TypeCode = 202;

            // One boolean pin in each list, both starting at false.
            PinInitData(new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=false,type=CValue.eValueType.eBoolean} }
            },
            new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=false,type=CValue.eValueType.eBoolean } }
            }
            );
        }
    }
}
