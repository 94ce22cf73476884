/*
 * Translates between the editor's module diagram and the 8901 configuration data that is sent over
 * UART. ComplieToUart fills the basic info from the product, fills one sensor slot per input port,
 * and fills up to 18 function-block frames. DeComplieFromUart rebuilds sensors, function blocks
 * and connecting lines from such data, and a second overload copies only product-level fields
 * back. Frames refer to their sources by m_IndexCalculate, where 0 means unconnected: a sensor
 * takes the index of its input port, and the function block in slot i takes i + 1. Output-port
 * wiring is stored as a bitmask that ORs together the m_OutputPortNo values of the connected
 * ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SaftyRelay8901.Database;
using SaftyRelay8901.Complier;
using SaftyRelay8901.CommUart;
using SaftyRelay8901.OutputConsole;
using SaftyRelay8901.Product;


namespace SaftyRelay8901.Complier
{
    public class CComplier_8901 : IComplier
    {
        const int   NumMaxFBs   =   18;


        #region Constructor
        public CComplier_8901()
        {

        }
        #endregion


        #region Complie from CModuleBase to Structure

        /// <summary>
        /// Each input pin reaches its source in two hops: the pin's connected module, then that
        /// module's first input's connected module. The source's m_IndexCalculate is stored in the
        /// matching IndexIn field, and an unconnected pin keeps 0.
        /// </summary>
        private void    Complier_TransformFromCModToFrameFBs(CModuleBase cMod, ref CCommData_Config_8901.CStructFBsFrame cStructFBs)
        {
            cStructFBs.m_IndexIn1 = 0;
            cStructFBs.m_IndexIn2 = 0;
            cStructFBs.m_IndexIn3 = 0;
            cStructFBs.m_IndexIn4 = 0;
            cStructFBs.m_PositionX = 0;
            cStructFBs.m_PositionY = 0;

            cStructFBs.m_TypeCode = cMod.m_TypeCode;

            int numOfInPin = cMod.m_ListInput.Count();
            if (numOfInPin > 0)
            {
                //指向当前模块的上一级模块
                CModuleBase m2nd = cMod.m_ListInput[0].GetModuleConnected();
                if (m2nd != null)
                {
                    //获得上上一级模块
                    CModuleBase m3rd = m2nd.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_IndexIn1 = m3rd.m_IndexCalculate;
                }
                else
                {
                    //表明，此输入口没有连接任何模块
                }
            }

            if (numOfInPin > 1)
            {
                //指向当前模块的上一级模块
                CModuleBase m2nd = cMod.m_ListInput[1].GetModuleConnected();
                if (m2nd != null)
                {
                    //获得上上一级模块
                    CModuleBase m3rd = m2nd.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_IndexIn2 = m3rd.m_IndexCalculate;
                }
                else
                {
                    //表明，此输入口没有连接任何模块
                }
            }
            if (numOfInPin > 2)
            {
                //指向当前模块的上一级模块
                CModuleBase m2nd = cMod.m_ListInput[2].GetModuleConnected();
                if (m2nd != null)
                {
                    //获得上上一级模块
                    CModuleBase m3rd = m2nd.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_IndexIn3 = m3rd.m_IndexCalculate;
                }
                else
                {
                    //表明，此输入口没有连接任何模块
                }
            }
            if (numOfInPin > 3)
            {
                //指向当前模块的上一级模块
                CModuleBase m2nd = cMod.m_ListInput[3].GetModuleConnected();
                if (m2nd != null)
                {
                    //获得上上一级模块
                    CModuleBase m3rd = m2nd.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_IndexIn4 = m3rd.m_IndexCalculate;
                }
                else
                {
                    //表明，此输入口没有连接任何模块
                }
            }

            // Delay blocks reuse IndexIn3/IndexIn4 to hold the delay, overwriting any input
            // indexes written above. The first parameter is in seconds and is stored as
            // milliseconds, low byte first: 2.5 becomes 2500, giving IndexIn3 = 196 and IndexIn4 =
            // 9. The ushort holds up to 65535 ms.
            if (cMod is CMod_DelayOFF || cMod is CMod_DelayON)
            {
                if (cMod.m_Param != null)
                {
                    ushort delayMs = (ushort)(Convert.ToDouble(((cMod.m_Param as CModuleFunctionBlockControl.CParam_FB).m_ParameterValueLsit[0]).ToString()) * 1000);
                    cStructFBs.m_IndexIn3 = (byte)(delayMs % 256);
                    cStructFBs.m_IndexIn4 = (byte)(delayMs / 256);
                }
            }

            cStructFBs.m_IndexOut = Complier_GetOutputPortAddr(cMod);
            cStructFBs.m_PositionX = (ushort)cMod.Left;
            cStructFBs.m_PositionY = (ushort)cMod.Top;

            return;
        }

        /// <summary>
        /// Follows every connection from the first output pin through its connecting module to the
        /// next module, and ORs in the port number of each target that is an output port. For
        /// example, targets with port numbers 0x01 and 0x04 give 0x05; a module with no output pins
        /// gives 0.
        /// </summary>
        private byte Complier_GetOutputPortAddr(CModuleBase cMod)
        {
            byte res = 0x00;
            if (cMod.m_ListOutput.Count > 0)
            {
                for (int j = 0; j < cMod.m_ListOutput[0].m_ListPinConnected.Count; j++)//同一个输出引脚，相连的输入引脚会有多个
                {
                    //被连接到的这个输入引脚，为当前QtFB模块的某个输入引脚（相当于有Line模块参与） 或者 输出端口
                    CModuleBase mConnectedLine = cMod.m_ListOutput[0].m_ListPinConnected[j].m_Parent;

                    //表明还原出来时该QtFB模块有其输出引脚出来，但是其输出模块被删了
                    if (mConnectedLine == null)
                        continue;

                    //得到的应该为一个输出端口
                    CModuleBase mConnectedTarget = mConnectedLine.m_ListOutput[0].m_ListPinConnected[0].m_Parent;
                    if (mConnectedTarget is CModuleOutputPort)
                    {
                        res |= mConnectedTarget.m_OutputPortNo;
                    }
                }
            }
            return res;
        }

        #endregion

        #region Decomplie from structure to CModuleBase

        /// <summary>
        /// The reverse of Complier_GetOutputPortAddr: for each output port whose number shares a
        /// bit with cOutputAdd, it creates a line from cMod's first output to that port's first
        /// input. A mask of 0 creates no lines.
        /// </summary>
        private void DeComplier_ConnectToOutputPort(CModuleBase cMod, byte cOutputAdd, List<CModuleBase> listAllOutputPort, CModCollection cModuleCollection)
        {
            for (int i = 0; i < listAllOutputPort.Count(); i++)
            {
                if ((cOutputAdd & listAllOutputPort[i].m_OutputPortNo) != 0x00)
                {
                    CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                    CModuleBase.CSubInPin pInput = listAllOutputPort[i].m_ListInput[0];
                    CModuleBase.CSubOutPin pOutput = cMod.m_ListOutput[0];


                    cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);
                }
            }
        }
        #endregion

        #region Interface

        /// <summary>
        /// src(m_cModuleCollection) -> dst(byte[]), as cData in m_cProduct. The destinations of the function are private members in m_cProduct.
        /// </summary>
        /// <param name="cModuleCollection"></param>
        /// <returns></returns>
        public ICommData_Config ComplieToUart(CModCollection cModuleCollection, CProductBase m_cProduct)
        {
            // The product creates the data object. A product whose data is not the 8901 type
            // yields null instead of partial data.
            CCommData_Config_8901 cData = m_cProduct.New_ICommConfigData() as CCommData_Config_8901;
            if (cData == null)
                return null;


            //transmit info to cData
            cData.m_cBasicInfo.m_Type = (byte)m_cProduct.m_ModelCode;
            cData.m_cBasicInfo.m_ConfigId = m_cProduct.m_ConfigID;
            cData.m_cBasicInfo.m_Password = m_cProduct.m_CommPassword;
            cData.m_cBasicInfo.m_MbSlaveAddr = m_cProduct.m_MbSlaveAddr;

            cData.ClearData();


            List<CModuleBase> cInputPorts = cModuleCollection.GetAllInputPort();
            List<CModuleBase> cOutputPorts = cModuleCollection.GetAllOutputPort();
            // Slot i of the sensor frame belongs to input port i, so the sensor arrays must be at
            // least as long as the input-port list.
            for (int i = 0; i < cInputPorts.Count(); i++)
            {
                bool isConnectedNormallyInput = true;
                if (cInputPorts[i].m_ListOutput.Count < 1)
                {
                    isConnectedNormallyInput = false;
                }
                else if (cInputPorts[i].m_ListOutput[0].m_ListPinConnected.Count() == 0)
                {
                    isConnectedNormallyInput = false;
                }
                else 
                {
                    // The first hop from the port reaches the connecting module; the second hop,
                    // below, reaches the module whose type code and output-port mask are stored
                    // for this slot.
                    CModuleBase mSens = cInputPorts[i].m_ListOutput[0].m_ListPinConnected[0].m_Parent;          //应该是感应器类型模块的其中一个输出

                    if (mSens == null)
                    {
                        isConnectedNormallyInput = false;
                    }
                    else if (mSens.m_ListOutput[0].m_ListPinConnected.Count() == 0)                         //应该是接到输出端口模块的输入口上
                    {
                        isConnectedNormallyInput = false;
                    }
                    else
                    {
                        CModuleBase mOutput = mSens.m_ListOutput[0].m_ListPinConnected[0].m_Parent;

                        if (mOutput == null) //可能会有这样的情况：输入端口连接感应器模块后，拖出会有感应器模块的线，但同时又把感应器模块删了，因此这个连感应器模块的线应该要是被删掉才对
                        {
                            isConnectedNormallyInput = false;
                        }
                        else
                        {
                            cData.m_cSensorFrame.m_arraySensorType[i] = mOutput.m_TypeCode;
                            cData.m_cSensorFrame.m_arraySensorAddr[i] = Complier_GetOutputPortAddr(mOutput);
                        }
                    }
                }

                // Any break in the chain stores type 0 and address 0, which is also what
                // DeComplieFromUart reads as an empty slot.
                if (!isConnectedNormallyInput)
                {
                    cData.m_cSensorFrame.m_arraySensorAddr[i] = 0x00;
                    cData.m_cSensorFrame.m_arraySensorType[i] = 0x00;
                }
            }

            List<CModuleBase> m_listFBs = cModuleCollection.GetModuleList_FBs();
            for (var i = 0; i < m_listFBs.Count(); i++)
            {
                // Blocks after the first NumMaxFBs in the list are not stored, and no error is
                // raised for them.
                if (i < NumMaxFBs)
                {
                    cData.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_TypeCode = m_listFBs[i].m_TypeCode;
                    // The frame is passed by ref, so the transform writes straight into the array
                    // element rather than into a copy.
                    Complier_TransformFromCModToFrameFBs(m_listFBs[i], ref cData.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i]);
                }
            }


            return cData;
        }


        /// <summary>
        /// src(byte[]) -> dst(m_cModuleCollection). A batch of ModuleBase are added into m_cModuleCollection.
        /// </summary>
        /// <param name="cModuleCollection"></param>
        /// <returns></returns>
        public int DeComplieFromUart(ICommData_Config cData, ref CModCollection cModuleCollection)
        {
            // Returns -1 for data of the wrong type, a frame count other than NumMaxFBs, an
            // unknown type code, or an input index with no module behind it. No module created
            // before such a return is removed here.
            CCommData_Config_8901 cDataQt = cData as CCommData_Config_8901;
            if (cDataQt == null)
                return -1;

            if (cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Count() != NumMaxFBs)
                return -1;


            // Maps each m_IndexCalculate to its module so that frame indexes can be resolved to
            // sources. Sensor and block indexes must not collide, since Dictionary.Add throws on a
            // duplicate key.
            Dictionary<byte, CModuleBase> m_dicIndexNMCalculateAsKey = new Dictionary<byte,CModuleBase>();

            List<CModuleBase> cInputPorts = cModuleCollection.GetAllInputPort();
            List<CModuleBase> cOutputPorts = cModuleCollection.GetAllOutputPort();

            for (int i = 0; i < cDataQt.m_cSensorFrame.m_arraySensorType.Count(); i++)
            {
                //以下这个判断实际上可以省了，因为会有默认值为0x00的情况。
                if (cDataQt.m_cSensorFrame.m_arraySensorType[i] != 0x00)
                {
                    // The loop reads input port i for every non-zero slot, so the collection must
                    // already have at least as many input ports as there are non-zero sensor
                    // slots.
                    CModuleBase cSensor = cModuleCollection.CreateNewModuleByTypeCode(cDataQt.m_cSensorFrame.m_arraySensorType[i]);

                    if (cSensor == null)
                        return -1;


                    CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                    CModuleBase.CSubInPin pInput = cSensor.m_ListInput[0];
                    CModuleBase.CSubOutPin pOutput = cInputPorts[i].m_ListOutput[0];


                    cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);

                    // The sensor inherits its port's index, which matches the value ComplieToUart
                    // wrote into frames that use this port as a source.
                    cSensor.m_IndexCalculate = cInputPorts[i].m_IndexCalculate;
                    m_dicIndexNMCalculateAsKey.Add(cSensor.m_IndexCalculate, cSensor);

                    DeComplier_ConnectToOutputPort(cSensor, cDataQt.m_cSensorFrame.m_arraySensorAddr[i], cOutputPorts, cModuleCollection);

                    cSensor.SetPosition(cInputPorts[i].Left, cInputPorts[i].Top);
                    cSensor.IsSelected = false;
                    cSensor.NetImageVisibility = Visibility.Visible;
                }
            }


            // All blocks are created and registered before any wiring, so a frame can refer to a
            // block in a later slot.
            for (int i = 0; i < cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Count(); i++)
            {
                byte qtFbsTypeCode = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_TypeCode;
                if (qtFbsTypeCode != 0x00)
                {
                    CModuleBase cMod = cModuleCollection.CreateNewModuleByTypeCode(qtFbsTypeCode);

                    if (cMod == null)
                        return -1;

                    List<string> m_stringList = new List<string>();
                    // Every block gets a parameter decoded from IndexIn3/IndexIn4; for example,
                    // 196 and 9 give 2500, which becomes the string "2.5".
                    double m_doubleParam = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn3 + cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn4 * 256;
                    m_stringList.Add((m_doubleParam / 1000.0).ToString());

                    cMod.ParamTransFromStringArray(m_stringList);

                    cMod.m_IndexCalculate = (byte)(i + 1);

                    m_dicIndexNMCalculateAsKey.Add((byte)(i + 1), cMod);
                }
            }


            for (int i = 0; i < cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Count(); i++)
            {
                CModuleBase cMod;
                if (m_dicIndexNMCalculateAsKey.TryGetValue((byte)(i + 1), out cMod))
                {
                    CModuleBase cModConnected;
                    {
                        byte indexIn1 = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn1;

                        if (indexIn1 != 0x00)
                        {
                            if (!m_dicIndexNMCalculateAsKey.TryGetValue(indexIn1, out cModConnected))
                                return -1;

                            CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                            CModuleBase.CSubInPin pInput = cMod.m_ListInput[0];
                            CModuleBase.CSubOutPin pOutput = cModConnected.m_ListOutput[0];


                            cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);
                        }
                    }

                    {
                        byte indexIn2 = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn2;

                        if (indexIn2 != 0x00)
                        {
                            if (!m_dicIndexNMCalculateAsKey.TryGetValue(indexIn2, out cModConnected))
                                return -1;

                            CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                            CModuleBase.CSubInPin pInput = cMod.m_ListInput[1];
                            CModuleBase.CSubOutPin pOutput = cModConnected.m_ListOutput[0];


                            cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);
                        }
                    }

                    // Delay blocks skip inputs 3 and 4, because those bytes hold the delay rather
                    // than source indexes.
                    if (!(cMod is CMod_DelayOFF) && !(cMod is CMod_DelayON))
                    {
                        {
                            byte indexIn3 = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn3;

                            if (indexIn3 != 0x00)
                            {
                                if (!m_dicIndexNMCalculateAsKey.TryGetValue(indexIn3, out cModConnected))
                                    return -1;

                                CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                                CModuleBase.CSubInPin pInput = cMod.m_ListInput[2];
                                CModuleBase.CSubOutPin pOutput = cModConnected.m_ListOutput[0];


                                cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);
                            }
                        }

                        {
                            byte indexIn4 = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexIn4;

                            if (indexIn4 != 0x00)
                            {
                                if (!m_dicIndexNMCalculateAsKey.TryGetValue(indexIn4, out cModConnected))
                                    return -1;

                                CModuleBase cLine = cModuleCollection.CreateNewModuleByClassName("CMod_Line");
                                CModuleBase.CSubInPin pInput = cMod.m_ListInput[3];
                                CModuleBase.CSubOutPin pOutput = cModConnected.m_ListOutput[0];


                                cModuleCollection.CreateNewRelationship(cLine, pOutput, pInput);
                            }
                        }
                    }

                    {
                        byte indexCalcOutput = cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_IndexOut;
                        DeComplier_ConnectToOutputPort(cMod, indexCalcOutput, cOutputPorts, cModuleCollection);
                    }

                    // Position is restored from the stored canvas coordinates before the module's
                    // last point is saved.
                    cMod.SetPosition(cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_PositionX, cDataQt.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_PositionY);
                    cMod.SaveModuleLastPt();
                }
            }

            cModuleCollection.CheckNumOfFBs();

            return 1;
        }

        /// <summary>
        /// 仅将设备型号\\ 固件版本 \\ ConfigID \\ 通信密码 \\ Modbus局站地址 ，传送至cData
        /// </summary>
        /// <param name="cData"></param>
        /// <returns></returns>
        public int DeComplieFromUart(ICommData_Config cData, CProductBase m_cProduct)
        {
            CCommData_Config_8901 cDataQt = cData as CCommData_Config_8901;
            if (cDataQt == null)
                return -1;

            if (m_cProduct.m_ModelCode != cDataQt.m_cBasicInfo.m_Type)
                return -1;

            m_cProduct.m_ConfigID = cDataQt.m_cBasicInfo.m_ConfigId;
            m_cProduct.m_FirmwareVer = cDataQt.m_cFirmwareVer.m_FirmwareVer;

            m_cProduct.m_CommPassword = cDataQt.m_cBasicInfo.m_Password;

            m_cProduct.m_MbSlaveAddr = cDataQt.m_cBasicInfo.m_MbSlaveAddr;

            return 1;
        }
        #endregion
    }
}
