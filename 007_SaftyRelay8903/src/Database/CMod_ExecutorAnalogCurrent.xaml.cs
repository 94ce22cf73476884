/*
 * Defines the analog current executor module, with type code 203, a display name looked up from
 * resources, one float pin starting at 0 and one boolean pin starting at false.
 */
namespace SaftyRelay8903.Database
{
    using CLib;

    /// <summary>
    /// Class CMod_ExecutorAnalogCurrent.
    /// </summary>
    public class CMod_ExecutorAnalogCurrent : CModuleExecutor
    {
        /// <summary>
        /// The m no channel
        /// </summary>
        public int m_NoChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CMod_ExecutorAnalogCurrent"/> class.
        /// </summary>
        public CMod_ExecutorAnalogCurrent()
        {
            m_TypeName = "CMod_ExecutorAnalogCurrent";
            // The "as string" cast gives null if the resource found is not a string.
            m_DisplayName = this.FindResource("Mod_DisplayName_ExecutorAnalogCurrent") as string;
            m_BottomTitlevalue = null;
            // The relay, semiconductor and voltage executors use 201, 202 and 204.
            m_TypeCode = 203;
            
            // The first list holds one float pin and the second holds one boolean pin.
            PinInitData(new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=0f,type=CValue.eValueType.eFloat32_t } }           
            },
            new System.Collections.Generic.List<CPinInit>
            {
                new CPinInit { cValue=new CValue { objValue=false,type=CValue.eValueType.eBoolean} }
            }
            );
        }     
    }
}
