/*
 * Converts between the editor's module graph and the 8501/8502 device configuration, in both
 * directions. ComplieToUart reads the sensors, function blocks and executors of a CModCollection
 * and packs each into fixed frame arrays, with links stored as numeric addresses and output
 * bitmasks. DeComplieFromUart with a ref collection reverses this. DeComplieModules first
 * recreates executors, then sensors, then analog and ordinary function blocks, and builds a
 * dictionary from address to module. DoConnectModules then uses that dictionary to rewire the
 * block inputs and outputs. The other DeComplieFromUart overload copies only the device's basic
 * settings back onto the product.
 */
using SaftyRelay8903.CommUart;
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SaftyRelay8903.Complier
{
    /// <summary>
    /// Implements IComplier and holds no instance state beyond constants, so each call works only
    /// on the collection, product and config object passed in.
    /// </summary>
    public class CComplier_8501 : IComplier
    {
        const int NumMaxFBs = 20;
        const int NumMaxSeneor = 7;
        const int NumMaxExecutor = 5;

        public CComplier_8501()
        {
        }
        #region Complier

        private void Complier_TransformFromCModToFrameFBs(SaftyRelay8903.Database.CModuleBase cMod, ref CCommData_Config_8501_8502.CStructFBsFrame cStructFBs)
        {
            cStructFBs.m_function_in1_add = 0;
            cStructFBs.m_function_in2_add = 0;
            cStructFBs.m_function_in3_add = 0;
            cStructFBs.m_function_in4_add = 0;

            cStructFBs.m_PositionX = 0;
            cStructFBs.m_PositionY = 0;

            cStructFBs.m_function_type = cMod.m_TypeCode;

            // Only as many input fields are filled as the module has pins, so a two-pin block
            // leaves in3 and in4 at 0.
            int nNumInPins = cMod.m_ListInput.Count();
            if (nNumInPins > 0)
            {
                // Takes two hops. The pin's connected module is the connecting element, and that
                // element's first input leads to the block that feeds it. The feeding block's
                // m_IndexCalculate becomes the address.
                CModuleBase cModTemp = cMod.m_ListInput[0].GetModuleConnected();
                if (cModTemp != null)
                {
                    CModuleBase cMod2 = cModTemp.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_function_in1_add = cMod2.m_IndexCalculate;
                }
            }

            if (nNumInPins > 1)
            {
                CModuleBase cModTemp = cMod.m_ListInput[1].GetModuleConnected();
                if (cModTemp != null)
                {
                    CModuleBase cMod1 = cModTemp.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_function_in2_add = cMod1.m_IndexCalculate;
                }
            }

            if (nNumInPins > 2)
            {
                CModuleBase cModTemp = cMod.m_ListInput[2].GetModuleConnected();
                if (cModTemp != null)
                {
                    CModuleBase cMod1 = cModTemp.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_function_in3_add = cMod1.m_IndexCalculate;
                }
            }

            if (nNumInPins > 3)
            {
                CModuleBase cModTemp = cMod.m_ListInput[3].GetModuleConnected();
                if (cModTemp != null)
                {
                    CModuleBase cMod1 = cModTemp.m_ListInput[0].GetModuleConnected();
                    cStructFBs.m_function_in4_add = cMod1.m_IndexCalculate;
                }
            }

            // Only the first parameter value is sent; it goes to the float frequency field or to
            // the ushort time field, depending on the block type.
            if (cMod.m_Param != null)
            {
                var tt = (cMod.m_Param as CModuleFunctionBlockControl.CParam_FB);
                if (tt.m_ParameterValueLsit.Count > 0)
                {
                    double dvalue = Convert.ToDouble(tt.m_ParameterValueLsit[0].ToString());

                    if (cMod is CMod_Frequency_Monitor)
                    {
                        float t = (float)dvalue;
                        cStructFBs.m_Freq_pra = t;
                    }
                    else
                    {
                        // The time is stored in thousandths, so a parameter of 1.5 becomes 1500.
                        // The ushort field holds 0 to 65535.
                        ushort t = (ushort)(dvalue * 1000);

                        if (cMod is CMod_FrequencyOutput || cMod is CMod_Heartbeat_Monitor)
                        {
                            t = (ushort)(((1.0 / dvalue)) / 2 * 1000);
                        }
                        cStructFBs.m_Time_pra = t;
                    }
                }
            }

            // The output field is a bitmask of every executor this block drives, built by
            // Complier_GetOutputPortAddr.
            cStructFBs.m_function_out_add = Complier_GetOutputPortAddr(cMod);

            cStructFBs.m_PositionX = (ushort)cMod.Left;
            cStructFBs.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Builds an output-port bitmask by following each connection from the module's first
        /// output to the module at its far end. Only executors add their m_OutputPortNo. For
        /// example, executors on ports 1 and 4 give 5. Non-executor targets add nothing, and with
        /// no output pins the result is 0.
        /// </summary>
        private byte Complier_GetOutputPortAddr(CModuleBase cMod)
        {
            byte cOutputPortAddr = 0;

            if (cMod.m_ListOutput.Count > 0)
            {
                foreach (var cPinNext in cMod.m_ListOutput[0].m_ListPinConnected)
                {
                    CModuleBase cModTemp = cPinNext.m_Parent;
                    if (cModTemp != null)
                    {
                        // Steps from the connecting element to the module it leads into, through
                        // the first pin attached to that element's first output.
                        CModuleBase cModNext = cModTemp.m_ListOutput[0].m_ListPinConnected[0].m_Parent;

                        if (cModNext is CModuleBase_Executor)
                        {
                            // OR-ing lets one byte record several executors;
                            // DeComplier_ConnectToExecutor later tests each executor's bit with
                            // AND.
                            cOutputPortAddr |= cModNext.m_OutputPortNo;
                        }
                    }
                }
            }

            return cOutputPortAddr;
        }

        /// <summary>
        /// A sensor frame keeps only the type, the executor mask and the position. Its input-port
        /// link is implied by its slot in the array.
        /// </summary>
        private void Complier_TransformFromCModToFrameSensor(SaftyRelay8903.Database.CModuleBase cMod, ref CCommData_Config_8501_8502.CStructSensorFrame cStructSensorFrame)
        {
            cStructSensorFrame.m_Sensor_type = cMod.m_TypeCode;

            cStructSensorFrame.m_Sensor_add = Complier_GetOutputPortAddr(cMod);

            cStructSensorFrame.m_PositionX = (ushort)cMod.Left;
            cStructSensorFrame.m_PositionY = (ushort)cMod.Top;
        }

        private void Complier_TransformFromCModToFrameExecutor(SaftyRelay8903.Database.CModuleBase cMod, ref CCommData_Config_8501_8502.CStructExecutorFrame cStructExecutorFrame)
        {
            cStructExecutorFrame.m_output_mode = cMod.m_TypeCode;

            cStructExecutorFrame.m_function_out_add = cMod.m_OutputPortNo;

            cStructExecutorFrame.m_PositionX = (ushort)cMod.Left;
            cStructExecutorFrame.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Fills an analog frame for linearization blocks: one input address, the executor mask and
        /// four float parameters. Any other module type trips the debug assertion and the frame is
        /// left unchanged.
        /// </summary>
        private void CompLier_TransformFromCModToFBsAnalogFrame(SaftyRelay8903.Database.CModuleBase cMod, ref CCommData_Config_8501_8502.CStruct_Analog_Frame cStruct_FBsAnalog_Frame)
        {
            if (!(cMod is CMod_Linearization_Current) && !(cMod is CMod_Linearization_Voltage))
            {
                System.Diagnostics.Debug.Assert(false);
                return;
            }

            cStruct_FBsAnalog_Frame.m_function_type = cMod.m_TypeCode;
            cStruct_FBsAnalog_Frame.m_res = 0;

            cStruct_FBsAnalog_Frame.m_PositionX = 0;
            cStruct_FBsAnalog_Frame.m_PositionY = 0;

            // The analog block's single input is resolved through the same two-hop lookup as
            // ordinary blocks.
            CModuleBase cModTemp = cMod.m_ListInput[0].GetModuleConnected();
            if (cModTemp != null)
            {
                CModuleBase cMod0 = cModTemp.m_ListInput[0].GetModuleConnected();
                cStruct_FBsAnalog_Frame.m_function_in1_add = cMod0.m_IndexCalculate;
            }           

            cStruct_FBsAnalog_Frame.m_function_out_add = Complier_GetOutputPortAddr(cMod);

            if (cMod.m_Param != null)
            {
                var tt = cMod.m_Param as CModuleFunctionBlockControl.CParam_FB;
                // Expects at least four parameter values, mapped in order to input low, input
                // high, output low and output high.
                for (int nIndexPara = 0; nIndexPara < 4; nIndexPara++)
                {
                    double dvalue = Convert.ToDouble(tt.m_ParameterValueLsit[nIndexPara].ToString());
                    
                    if (nIndexPara == 0)
                    {
                        cStruct_FBsAnalog_Frame.m_input_value_L = (float)dvalue;
                    }
                    if (nIndexPara == 1)
                    {
                        cStruct_FBsAnalog_Frame.m_input_value_H = (float)dvalue;
                    }
                    if (nIndexPara == 2)
                    {
                        cStruct_FBsAnalog_Frame.m_outputValue_L = (float)dvalue;
                    }
                    if (nIndexPara == 3)
                    {
                        cStruct_FBsAnalog_Frame.m_outputValue_H = (float)dvalue;
                    }                    
                }
            }

            cStruct_FBsAnalog_Frame.m_PositionX = (ushort)cMod.Left;
            cStruct_FBsAnalog_Frame.m_PositionY = (ushort)cMod.Top;
        }

        /// <summary>
        /// Creates the product's config object and returns null if it is not the 8501/8502 type. It
        /// copies the product settings into the basic-info and frequency sections, then fills the
        /// sensor, function-block, analog and executor frame arrays from the collection.
        /// </summary>
        public CommUart.ICommData_Config ComplieToUart(SaftyRelay8903.Database.CModCollection cModuleCollection, CProductBase m_cProduct)
        {
            CCommData_Config_8501_8502 cDataUartConfig = m_cProduct.New_ICommConfigData() as CCommData_Config_8501_8502;
            if (cDataUartConfig == null)
            {
                return null;
            }

            cDataUartConfig.m_cBasicInfo.m_Type = (byte)m_cProduct.m_ModelCode;

            cDataUartConfig.m_cBasicInfo.m_ConfigId = m_cProduct.m_ConfigID;

            cDataUartConfig.m_cBasicInfo.m_Password = m_cProduct.m_CommPassword;

            cDataUartConfig.m_cBasicInfo.m_MbSlaveAddr = m_cProduct.m_MbSlaveAddr;

            cDataUartConfig.m_cFreqValues.m_freq_threshold_value = m_cProduct.m_MbFrequencyComparison;
            cDataUartConfig.m_cFreqValues.m_freq_unbalance_value = m_cProduct.m_MbFrequencyImbalance;

            cDataUartConfig.ClearData();

            // Each sensor's slot comes from its m_IndexCalculate minus 101, so index 101 goes to
            // slot 0. The counter only caps the total at NumMaxSeneor, and further sensors are
            // ignored.
            var tempModuleList1 = cModuleCollection.GetModuleList_Sensor();
            int fbsIndex = 0;
            for (int i = 0; i < tempModuleList1.Count(); i++)
            {
                if (fbsIndex < NumMaxSeneor)
                {
                    Complier_TransformFromCModToFrameSensor(tempModuleList1[i], ref cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[tempModuleList1[i].m_IndexCalculate - 101]);
                    fbsIndex++;
                }
            }

            // Linearization blocks go to the analog array with their own counter. All other blocks
            // go to the ordinary array. Only ordinary blocks advance fbsIndex, but once it reaches
            // NumMaxFBs, later blocks of both kinds are skipped.
            var tempModuleList2 = cModuleCollection.GetModuleList_FBs();
            fbsIndex = 0;
            int nIndexAnalog = 0;
            for (int i = 0; i < tempModuleList2.Count(); i++)
            {
                if (fbsIndex < NumMaxFBs)
                {
                    if (tempModuleList2[i] is CMod_Linearization_Current || tempModuleList2[i] is CMod_Linearization_Voltage)
                    {
                        CompLier_TransformFromCModToFBsAnalogFrame(tempModuleList2[i], ref cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[nIndexAnalog]);
                        nIndexAnalog++;
                    }
                    else
                    {
                        Complier_TransformFromCModToFrameFBs(tempModuleList2[i], ref cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[fbsIndex]);

                        fbsIndex++;
                    }
                }
            }

            // Each executor's slot comes from its port number, not from the loop counter.
            var tempModuleList3 = cModuleCollection.GetModuleList_Executor();
            fbsIndex = 0;
            for (int i = 0; i < tempModuleList3.Count(); i++)
            {
                if (fbsIndex < NumMaxExecutor)
                {
                    int nOffSet = 0;
                    // Ports whose value shifted right by 2 is 0 use slot 0. Larger ports use
                    // log2(port >> 2) + 1. For example, port 4 gives 1, port 8 gives 2, port 16
                    // gives 3 and port 32 gives 4.
                    if (tempModuleList3[i].m_OutputPortNo >> 2 != 0)
                    {
                        nOffSet = (int)Math.Log((tempModuleList3[i].m_OutputPortNo >> 2), 2) + 1;
                    }

                    Complier_TransformFromCModToFrameExecutor(tempModuleList3[i], ref cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[nOffSet]);
                    fbsIndex++;
                }
            }
            
            // The frame arrays now hold the compiled configuration; the basic info and frequency
            // values were set before the frames were written.
            return cDataUartConfig;
        }

        #endregion

        #region De-complier
        #region Parse

        //将从下位机读到的数据进行反编译
        public int DeComplieFromUart(SaftyRelay8903.CommUart.ICommData_Config cData, ref SaftyRelay8903.Database.CModCollection cModuleCollection)
        {
            // Rebuilds the module graph from a device configuration and returns 1 on success or -1
            // on failure. Modules are created first and linked afterwards, because links refer to
            // modules by address through the dictionary.
            CCommData_Config_8501_8502 cDataUartConfig = cData as CCommData_Config_8501_8502;
            if (cDataUartConfig == null)
            {
                return -1;
            }

            if (cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Count() != NumMaxFBs
                && cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame.Count() != NumMaxSeneor
                && cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame.Count() != NumMaxExecutor
                )
            {
                return -1;
            }

            // A null dictionary means some frame held a type code that could not be turned into a
            // module; the collection may already hold the modules created before that point.
            Dictionary<byte, CModuleBase> dictObjModByIndexCal = DeComplieModules(ref cModuleCollection, cDataUartConfig);
            if (dictObjModByIndexCal == null)
            {
                return -1;
            }

            // Wiring fails when a frame names an input address that has no module in the
            // dictionary.
            if (DoConnectModules(dictObjModByIndexCal, ref cModuleCollection, cDataUartConfig) == false)
            {
                return -1;
            }

            // Runs after all modules and links exist, so the check sees the finished graph.
            cModuleCollection.CheckNumOfFBs();

            return 1;
        }

        /// <summary>
        /// Creates modules from the frames and returns a map from address to module. Executors use
        /// 200 plus their slot. Sensors use their input port's m_IndexCalculate. Function blocks
        /// use 1, 2, 3 and so on, in the order of GetModuleList_FBs. It returns null as soon as a
        /// type code yields no module.
        /// </summary>
        private Dictionary<byte, CModuleBase> DeComplieModules(ref SaftyRelay8903.Database.CModCollection cModuleCollection, CCommData_Config_8501_8502 cDataUartConfig)
        {
            Dictionary<byte, CModuleBase> dictObjModByIndexCal = new Dictionary<byte, CModuleBase>();

            cModuleCollection.GetAllInputPort();
            cModuleCollection.GetAllOutputPort();

            // Executors are created first because the sensors below call
            // DeComplier_ConnectToExecutor, which only finds executors already in the collection.
            for (int i = 0; i < cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame.Count(); i++)
            {
                ushort nPosX = cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].m_PositionX;
                ushort nPosY = cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].m_PositionY;
                // A slot is treated as empty when both coordinates are 0.
                if (nPosX != 0 || nPosY != 0)
                {
                    var newOutModule = cModuleCollection.CreateNewModuleByTypeCode(cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].m_output_mode);
                    if (newOutModule == null)
                    {
                        return null;
                    }

                    if (newOutModule == null)
                    {
                        return null;
                    }

                    CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                    // The frame's output address selects the physical output port. The executor's
                    // first output is then linked to that port's first input through a new line
                    // module.
                    CModuleBase cModPort = cModuleCollection.GetPort(cDataUartConfig.m_cArrayExecutorsFrame.m_arrayCStructExecutorsFrame[i].m_function_out_add);

                    CModuleBase.CSubInPin cPin1 = cModPort.m_ListInput[0];
                    CModuleBase.CSubOutPin cPin2 = newOutModule.m_ListOutput[0];
                    cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);

                    // Copies the port number and port information from the port module; later
                    // bitmask tests in DeComplier_ConnectToExecutor compare against this port
                    // number.
                    newOutModule.m_OutputPortNo = cModPort.m_OutputPortNo;
                    (newOutModule as CModuleBase_Executor).m_cPortInformation.SetInformation((cModPort as CModuleOutputPort).m_cPortInformation);
                    newOutModule.SetPosition(nPosX, nPosY);
                    dictObjModByIndexCal.Add((byte)(200 + i), newOutModule);

                    newOutModule.IsSelected = false;
                    newOutModule.NetImageVisibility = Visibility.Visible;
                }
            }

            // A sensor type code of 0 marks an empty slot. Slot i is tied to input port 101 + i,
            // mirroring the minus 101 used when compiling.
            for (int i = 0; i < cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame.Count(); i++)
            {
                if (cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[i].m_Sensor_type != 0)
                {
                    var newModule = cModuleCollection.CreateNewModuleByTypeCode(cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[i].m_Sensor_type);
                    if (newModule == null)
                    {
                        return null;
                    }

                    CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                    var cPin1 = newModule.m_ListInput[0];

                    CModuleBase cMod10 = cModuleCollection.GetInputPort((byte)(101 + i));

                    var cPin2 = cMod10.m_ListOutput[0];                    
                    cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);

                    // The sensor takes the port's m_IndexCalculate so that block input addresses
                    // pointing at this port resolve to the sensor through the dictionary.
                    newModule.m_IndexCalculate = cMod10.m_IndexCalculate;
                    (newModule as CModuleBase_Sensor).m_cPortInformation.SetInformation((cMod10 as CModuleBase_InputPort).m_cPortInformation);
                    dictObjModByIndexCal.Add(newModule.m_IndexCalculate, newModule);

                    // The sensor's executor links are restored here from its bitmask; blocks get
                    // theirs later in DoConnectModules.
                    DeComplier_ConnectToExecutor(newModule, cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[i].m_Sensor_add, cModuleCollection);

                    newModule.SetPosition(cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[i].m_PositionX, cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructSensorsFrame[i].m_PositionY);

                    newModule.IsSelected = false;
                    newModule.NetImageVisibility = Visibility.Visible;
                }
            }

            // Analog blocks are only created and given parameters and a position here. Their input
            // and output links are added in DoConnectModules.
            for (int i = 0; i < cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame.Count(); i++)
            {
                byte FbAddType = cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_function_type;
                if (FbAddType != 0)
                {
                    var newModule = cModuleCollection.CreateNewModuleByTypeCode(FbAddType);
                    if (newModule == null)
                    {
                        return null;
                    }

                    // The four floats are turned into strings with two decimals, in the same order
                    // the compiler read them: input low, input high, output low, output high.
                    List<string> strTempValu = new List<string>();
                    double dValue = cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_input_value_L;
                    strTempValu.Add(dValue.ToString("f2"));
                    dValue = cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_input_value_H;
                    strTempValu.Add(dValue.ToString("f2"));
                    strTempValu.Add(cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_outputValue_L.ToString("F2"));
                    strTempValu.Add(cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_outputValue_H.ToString("F2"));

                    newModule.ParamTransFromStringArray(strTempValu);

                    newModule.SetPosition(cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_PositionX, cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[i].m_PositionY);
                }
            }

            // An ordinary block frame with type code 0 is empty. Only one parameter is restored
            // for each block.
            for (int i = 0; i < cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame.Count(); i++)
            {
                byte FbAddType = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_function_type;
                if (FbAddType != 0)
                {
                    var newModule = cModuleCollection.CreateNewModuleByTypeCode(FbAddType);
                    if (newModule == null)
                    {
                        return null;
                    }

                    List<string> strTempValu = new List<string>();
                    double dtemp = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_Time_pra;

                    // Frequency monitors read the float field directly; the other types convert
                    // the thousandths in the time field back to units.
                    if (newModule as CMod_Frequency_Monitor != null)
                    {
                        dtemp = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_Freq_pra;
                        strTempValu.Add(dtemp.ToString("f2"));
                    }
                    else if (newModule as CMod_FrequencyOutput != null || newModule as CMod_Heartbeat_Monitor != null)
                    {
                        // This reverses the half-period encoding: 100 gives 1/(100*2/1000)*1000 =
                        // 5000, which prints as 5.00 after dividing by 1000.
                        dtemp = 1.0 / (dtemp * 2.0 / 1000) * 1000.0;
                        strTempValu.Add((dtemp / 1000.0).ToString("f2"));
                    }
                    else
                    {
                        strTempValu.Add((dtemp / 1000.0).ToString("f2"));
                    }

                    newModule.ParamTransFromStringArray(strTempValu);

                    newModule.SetPosition(cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_PositionX, cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[i].m_PositionY);
                }
            }

            // Blocks are numbered after all are created, and their dictionary keys start at 1.
            // DoConnectModules matches these keys to frames in order, so the list order must match
            // the order of the frames.
            cModuleCollection.RefreshIndexCalculate();
            var tempModuleList2 = cModuleCollection.GetModuleList_FBs();
            for (int i = 0; i < tempModuleList2.Count(); i++)
            {
                dictObjModByIndexCal.Add((byte)(i + 1), tempModuleList2[i]);
            }

            return dictObjModByIndexCal;
        }


        /// <summary>
        /// Links each restored block to its sources and executors. Keys 1 to NumMaxFBs are walked
        /// in order. Each analog block takes the next analog frame and each other block takes the
        /// next ordinary frame, so the two counters advance on their own. It returns false when an
        /// input address is not in the dictionary.
        /// </summary>
        private bool DoConnectModules(Dictionary<byte, CModuleBase> dictObjModByIndexCal, ref SaftyRelay8903.Database.CModCollection cModuleCollection, CCommData_Config_8501_8502 cDataUartConfig)
        {
            CModuleBase cOutModule;
            int nIndex = 1;
            int nIndexFBs = 0;
            int nIndexAnalogue = 0;
            for (int i = 0; i < NumMaxFBs; i++)
            {
                // A missing key is skipped without advancing either frame counter.
                if (dictObjModByIndexCal.TryGetValue((byte)nIndex, out cOutModule) == false)
                {
                    nIndex++;
                    continue;
                }

                if (cOutModule is CMod_Linearization_Current || cOutModule is CMod_Linearization_Voltage)
                {
                    // The analog input address is always looked up, with no zero check, so an
                    // unresolved address makes the whole wiring step fail.
                    byte cInput1 = cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[nIndexAnalogue].m_function_in1_add;
                    CModuleBase pIn1Module;
                    if (dictObjModByIndexCal.TryGetValue(cInput1, out pIn1Module) == false)
                    {
                        return false;
                    }

                    CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                    CModuleBase.CSubInPin cPin1 = cOutModule.m_ListInput[0];
                    CModuleBase.CSubOutPin cPin2 = pIn1Module.m_ListOutput[0];
                    cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);
                    pIn1Module = null;

                    byte cPortOut = cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[nIndexAnalogue].m_function_out_add;

                    // The executor links come from the frame's bitmask. The position is set again
                    // from the same frame.
                    DeComplier_ConnectToExecutor(cOutModule, cPortOut, cModuleCollection);
                    cOutModule.SetPosition(cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[nIndexAnalogue].m_PositionX, cDataUartConfig.m_cArrayFBsFrame.m_arrayAnalogFrame[nIndexAnalogue].m_PositionY);

                    nIndexAnalogue++;
                    nIndex++;
                }
                else
                {
                    byte cInput1 = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_function_in1_add;
                    // An address of 0 means the pin was unconnected when compiled, so no link is
                    // created. Any other address may name a sensor, a block or an executor key.
                    if (cInput1 > 0)
                    {
                        CModuleBase pIn1Module;
                        if (dictObjModByIndexCal.TryGetValue(cInput1, out pIn1Module) == false)
                        {
                            return false;
                        }

                        CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                        CModuleBase.CSubInPin cPin1 = cOutModule.m_ListInput[0];
                        CModuleBase.CSubOutPin cPin2 = pIn1Module.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);
                        pIn1Module = null;
                    }

                    cInput1 = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_function_in2_add;
                    if (cInput1 > 0)
                    {
                        CModuleBase pIn1Module;
                        if (dictObjModByIndexCal.TryGetValue(cInput1, out pIn1Module) == false)
                        {
                            return false;
                        }

                        CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                        var cPin1 = cOutModule.m_ListInput[1];
                        var cPin2 = pIn1Module.m_ListOutput[0];
                        cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);
                        pIn1Module = null;
                    }

                    // These block types are wired on two inputs only; for all other types the
                    // third and fourth addresses are also read.
                    if (!(cOutModule is CMod_DelayOFF) && !(cOutModule is CMod_DelayON)
                        && !(cOutModule is CMod_FrequencyOutput)
                        && !(cOutModule is CMod_Heartbeat_Monitor)
                        && !(cOutModule is CMod_Frequency_Monitor))
                    {
                        cInput1 = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_function_in3_add;
                        if (cInput1 != 0)
                        {
                            CModuleBase pIn1Module;
                            if (dictObjModByIndexCal.TryGetValue(cInput1, out pIn1Module) == false)
                            {
                                return false;
                            }

                            CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                            CModuleBase.CSubInPin cPin1 = cOutModule.m_ListInput[2];
                            CModuleBase.CSubOutPin cPin2 = pIn1Module.m_ListOutput[0];
                            cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);
                            pIn1Module = null;
                        }

                        cInput1 = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_function_in4_add;
                        if (cInput1 != 0)
                        {
                            CModuleBase pIn1Module;
                            if (dictObjModByIndexCal.TryGetValue(cInput1, out pIn1Module) == false)
                            {
                                return false;
                            }

                            CModuleBase cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                            CModuleBase.CSubInPin cPin1 = cOutModule.m_ListInput[3];
                            CModuleBase.CSubOutPin cPin2 = pIn1Module.m_ListOutput[0];
                            cModuleCollection.CreateNewRelationship(cMobTemp, cPin2, cPin1);
                            pIn1Module = null;
                        }
                    }

                    // The output bitmask links this block to every executor whose port bit is set.
                    byte cPortOut = cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_function_out_add;
                    DeComplier_ConnectToExecutor(cOutModule, cPortOut, cModuleCollection);

                    cOutModule.SetPosition(cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_PositionX, cDataUartConfig.m_cArrayFBsFrame.m_arrayCStructFBsFrame[nIndexFBs].m_PositionY);

                    nIndexFBs++;
                    nIndex++;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds a line from the module's first output to the first input of every executor in the
        /// collection whose port number shares a bit with the mask. For example, mask 5 reaches
        /// executors on ports 1 and 4. It does nothing when the collection has no executors.
        /// </summary>
        private void DeComplier_ConnectToExecutor(CModuleBase cMod, byte cOutputAdd, SaftyRelay8903.Database.CModCollection cModuleCollection)
        {
            var tempModuleList4 = cModuleCollection.GetModuleList_Executor();
            if (tempModuleList4.Count() == 0)
            {
                return;
            }

            for (int k = 0; k < tempModuleList4.Count(); k++)
            {
                if ((cOutputAdd & tempModuleList4[k].m_OutputPortNo) != 0)
                {
                    var cMobTemp = cModuleCollection.CreateNewModuleByClassName("CMod_Line");

                    var cPin2 = tempModuleList4[k].m_ListInput[0];
                    var cPin1 = cMod.m_ListOutput[0];
                    cModuleCollection.CreateNewRelationship(cMobTemp, cPin1, cPin2);
                }
            }
        }

        #endregion

        
        #region 以太网解析
        /// <summary>
        /// Copies only the basic settings, not the module graph, from a device configuration onto
        /// the product. It returns -1 if the config is not the 8501/8502 type or its model type
        /// differs from the product's model code, and 1 otherwise.
        /// </summary>
        public int DeComplieFromUart(SaftyRelay8903.CommUart.ICommData_Config cData, SaftyRelay8903.Product.CProductBase m_cProduct)
        {
            CCommData_Config_8501_8502 cDataUartConfig = cData as CCommData_Config_8501_8502;
            if (cDataUartConfig == null)
            {
                return -1;
            }

            if (m_cProduct.m_ModelCode != cDataUartConfig.m_cBasicInfo.m_Type)
            {
                return -1;
            }

            // Copies the config ID, firmware version, password, slave address and frequency
            // values. These mirror the fields that ComplieToUart writes from the product, plus the
            // firmware version.
            m_cProduct.m_ConfigID = cDataUartConfig.m_cBasicInfo.m_ConfigId;

            m_cProduct.m_FirmwareVer = cDataUartConfig.m_cFirmwareVer.m_FirmwareVer;

            m_cProduct.m_CommPassword = cDataUartConfig.m_cBasicInfo.m_Password;

            m_cProduct.m_MbSlaveAddr = cDataUartConfig.m_cBasicInfo.m_MbSlaveAddr;


            m_cProduct.m_MbFrequencyComparison = cDataUartConfig.m_cFreqValues.m_freq_threshold_value;
            m_cProduct.m_MbFrequencyImbalance = cDataUartConfig.m_cFreqValues.m_freq_unbalance_value;

            return 1;
        }
        #endregion

        #endregion
    }
}
