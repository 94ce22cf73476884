/*
 * Defines the proximity sensor block. Its constructor sets the type name, a resource-based display
 * name and type code 11. It lowers the slider maximum and creates one float input pin and one
 * float output pin, both starting at 0.0.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SaftyRelay8901.Database
{
    public class CMod_Proximity : CModuleSensorFloat
    {
        public CMod_Proximity()
            : base()
        {
            this.m_TypeName = "Proximity";
            this.m_DisplayName = this.FindResource("Mod_DisplayName_Proximity") as string;
            this.m_TypeCode = 11;

            this.m_BottomTitlevalue = null;

            // Replaces the base default of 400000.1. PortInit copies this value into
            // slider.Maximum, so it only takes effect if it is set before PortInit runs.
            // CheckValue still accepts typed values up to 1000000, and the WPF slider coerces any
            // Value above Maximum down to Maximum.
            sliderMaxvalue = 100000.1;
            //添加输入端口
            this.PinInitData
                (
                     new List<CPinInit> //输入端口列表
                                            {   //输入端口1
                                                new CPinInit() {
                                                cValue = new CValue() { objValue =  0.0, type = CValue.eValueType.eFloat32_t}
                                                },
                                            },
                     new List<CPinInit> //输出端口列表
                                            { //输出端口1
                                                new CPinInit() {
                                                cValue = new CValue() { objValue =  0.0, type = CValue.eValueType.eFloat32_t }
                                                },
                                            }
                );
        }
    }
}
