/*
 * Models a sensor block in the logic graph whose single output follows its first input. Input pins
 * pull a value from the pin they are connected to, while output pins return their own stored
 * value. After ValueInit sets the output to false, each Function call copies input 0 to output 0.
 * DeleteRelationship and RecoverRelationship visit the lines wired to both sides, ask each line to
 * detach or reattach, and return those lines plus the sensor. Position is read and written through
 * an anchor 61% across the block's width on its top edge.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;

namespace SaftyRelay8901.Database
{
    public class CModuleBase_Sensor : CModuleBase
    {
        /// <summary>
        /// Output pin for sensor blocks; it returns its stored value and does no computation of its
        /// own.
        /// </summary>
        public class CSubOutPin_Sensor : CModuleBase.CSubOutPin
        {
            public CSubOutPin_Sensor(CModuleBase parent, int index) : base(parent, index)
            {
            }

            public override CValue GetValue()
            {
                // Function writes into this stored value, so a reader sees whatever the last
                // Function call or ValueInit left here.
                return m_Value;
            }
        }
        /// <summary>
        /// Input pin for sensor blocks; it reads its value from the pin it is wired to.
        /// </summary>
        public class CSubInPin_Sensor : CModuleBase.CSubInPin
        {
            public CSubInPin_Sensor(CModuleBase parent, int index) : base(parent, index)
            {
            }
            
            /// <summary>
            /// Sensor类型函数块的输入口只允许接入Line
            /// </summary>
            /// <returns></returns>
            public override CValue GetValue()
            {
                // An unconnected input yields null, and Function treats that as a reason to leave
                // the output unchanged.
                if ( m_cPinConnected == null ) {
                    return null;
                }
                CValue cValue_Out_Line = m_cPinConnected.GetValue();
                // The connected pin's objValue is copied into this pin's own CValue, so the pin
                // returns its own object rather than the connected one.
                m_Value.objValue = cValue_Out_Line.objValue;
                return m_Value;
            }
        }

        // 定义了Undo Redo 框架后,数据模块的重建路线:以撤销或重做为起点,逐步往下扩散,有的数据模块(例如Reset-Button) 并不会实际参与撤销或重做的操作,但会在指定时机主动重生成,所以需要有能知道状态全部恢复的事件
        public delegate void EventAfter_Handler(CModuleBase cMod);
        /// <summary>
        /// Raised only through OnUndoRedoCompleted, with this sensor as the argument.
        /// </summary>
        public event EventAfter_Handler EventAfter_UndoRedoCompleted;

        /// <summary>
        /// Delete之前与 sensor 产生过关系的对象，只有在删除之前直接或者间接连接的对象，我们都需要把改对象留下来。原因：只有在删除模块之后，才能获取到一切对象的信息
        /// </summary>
        /// <returns></returns>
        public override List<CModuleBase> DeleteRelationship()
        {
            // The list is not de-duplicated, so a line attached through more than one pin is added
            // once per attachment.
            List<CModuleBase> tempList = new List<CModuleBase>();
            for( int i = 0 ; i < m_ListInput.Count() ; i++ )
            {
                // Only connected modules that are CModuleLine are detached and collected; any
                // other connected module is skipped.
                CModuleBase cModule = m_ListInput[i].GetModuleConnected();
                if( cModule != null ) {
                    CModuleLine cModuleLine = cModule as CModuleLine;
                    if( cModuleLine != null ) {
                        cModuleLine.DeleteRelationship_Input();
                        tempList.Add( cModuleLine );
                    }
                }
            }

            for( int i = 0 ; i < m_ListOutput.Count ; i++ )
            {
                // Each output pin can feed several pins, so every connected pin is checked, and
                // its owning module is detached if it is a line.
                for( int j = 0 ; j < m_ListOutput[i].m_ListPinConnected.Count() ; j++ ) {
                    CModuleLine cModuleLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if( cModuleLine != null ) {
                        cModuleLine.DeleteRelationship_Output();
                        tempList.Add( cModuleLine );
                    }
                }
            }
            // The sensor goes last, after every line it touched.
            tempList.Add( this );
            return tempList;
        }
        /// <summary>
        /// Recover之后与 sensor 产生过关系的对象
        /// </summary>
        /// <returns></returns>
        public override List<CModuleBase> RecoverRelationship()
        {
            // Mirrors DeleteRelationship: the same walk over inputs and outputs, calling the
            // Recover methods, with the same possible duplicates and the sensor added last.
            List<CModuleBase> tempList = new List<CModuleBase>();
            for( int i = 0 ; i < m_ListInput.Count() ; i++ )
            {
                CModuleBase cModule = m_ListInput[i].GetModuleConnected();
                if( cModule != null ) {
                    CModuleLine cModuleLine = cModule as CModuleLine;
                    if( cModuleLine != null ) {
                        cModuleLine.RecoverRelationshop_Input();
                        tempList.Add( cModuleLine );
                    }
                }
            }

            for( int i = 0 ; i < m_ListOutput.Count ; i++ )
            {
                for( int j = 0 ; j < m_ListOutput[i].m_ListPinConnected.Count() ; j++ ) {
                    CModuleLine cModuleLine = m_ListOutput[i].m_ListPinConnected[j].m_Parent as CModuleLine;
                    if( cModuleLine != null ) {
                        cModuleLine.RecoverRelationshop_Output();
                        tempList.Add( cModuleLine );
                    }
                }
            }
            tempList.Add( this );
            return tempList;
        }

        
        public override void Function(int time_ms)
        {
            // Only pin 0 is used on each side.
            CValue cValueTemp_Input = m_ListInput[0].GetValue();
            // When input 0 is unconnected, its GetValue returns null and the previous output is
            // kept.
            if ( cValueTemp_Input == null ) { return; }
            m_ListOutput[0].m_Value.objValue = cValueTemp_Input.objValue;   // 输出值，等于输入值
        }

        public override void ValueInit()
        {
            m_ListOutput[0].m_Value.objValue = false;                       // 如果像都是正常的通道，那么输出false
        }

        public override void GetPosition( ref double x, ref double y )
        {
            // The anchor is 61% of the width from the left edge, for example Left 100 and width 50
            // give x = 130.5.
            x = Left + this.width * 0.61;
            y = Top;
        }
        
        public override void SetPosition( double x ,double y ) 
        {
            // The old coordinates are saved so they can be restored if a setter throws.
            double leftTemp = Left;
            double topTemp = Top;
            try
            {
                // This is the inverse of GetPosition: x = 130.5 with width 50 gives Left = 100.
                Left =  x - width * 0.61;
                Top = y;
            }catch{
                Left = leftTemp;
                Top = topTemp;
            }
        }

        public void OnUndoRedoCompleted() {
            // With no subscribers, the call does nothing.
            if( EventAfter_UndoRedoCompleted != null ) {
                EventAfter_UndoRedoCompleted( this );
            }
        }

        /// <summary>
        /// 得到子输入口
        /// </summary>
        /// <returns></returns>
        public override CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin_Sensor(this, index);
        }
        /// <summary>
        /// 得到子输出口
        /// </summary>
        /// <returns></returns>
        public override CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin_Sensor(this, index);
        }

        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
        }

        /// <summary>
        /// Sensor函数块使用此参数激活sensor输入口前端的【输入】通道
        /// </summary>
        /// <param name="cValue"></param>
        public void SetInputPortParam( CValue cValue )
        {
            try
            {
                // Input 0 is expected to be fed by a line; when nothing is connected, the method
                // returns at once.
                CModuleBase cTemp = m_ListInput[0].GetModuleConnected();
                if ( cTemp == null ) { return ; }

                // Stops if that line's own input 0 has nothing feeding it.
                if ( cTemp.m_ListInput[0].m_cPinConnected == null ) { return ; }
                // The value comes from the pin feeding the line; it receives cValue's objValue and
                // is then stored as the line's input-0 value.
                CValue cValue_Temp = cTemp.m_ListInput[0].m_cPinConnected.m_Value;
                cValue_Temp.objValue = cValue.objValue;
                cTemp.m_ListInput[0].m_Value = cValue_Temp;
            }
            catch( System.Exception ) {

            }
        }
    }

}
