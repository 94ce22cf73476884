// Stand-in for the safety relay: the memory maps of the products it can play, taken from the plug-ins'
// download, upload, monitor and calibration classes (SaftyRelay8903: CCommConfigApp_8903/8501,
// CCommData_Config_*, CCommData_MonitorOperate_*/MonitorStatus_*; SaftyRelay8901: CCommConfigApp_8901,
// CCommData_Config_8901, CCommData_MonitorOperate_8901). It is not the maker's firmware.
using System;

namespace Stubs
{
    /// <summary>
    /// One product's memory map. The configuration is the image from address 0 up to the CRC-write address
    /// (basic info with the password at bytes 0-1 and the model code at byte 2, then the function blocks).
    /// </summary>
    public sealed class RelayProfile
    {
        public string Name { get; private set; }

        /// <summary>
        /// Model code at byte 2 of the basic info (the upload compares it with the product's)
        /// </summary>
        public byte ModelCode { get; private set; }

        public ushort CrcWriteAddress { get; private set; }

        public ushort CrcReadAddress { get; private set; }

        public ushort FirmwareAddress { get; private set; }

        /// <summary>
        /// Monitor data: one byte per function block (0x55 true, 0xAA false), then inputs, outputs and faults
        /// </summary>
        public ushort MonitorAddress { get; private set; }

        public byte MonitorLength { get; private set; }

        /// <summary>
        /// Each MCU's status: fault, LEDs, temperature, supply and coil voltages and the ADC references
        /// </summary>
        public ushort StatusAddress { get; private set; }

        public byte StatusLength { get; private set; }

        /// <summary>
        /// Function-block frames in the configuration (type byte first; 0 is an empty slot)
        /// </summary>
        public ushort FbAddress { get; private set; }

        public byte FbLength { get; private set; }

        public int FbCount { get; private set; }

        /// <summary>
        /// Bytes of the input and of the output states after the function blocks (1 or 2)
        /// </summary>
        public int IoWidth { get; private set; }

        public ushort InputsOn { get; private set; }

        public ushort OutputsOn { get; private set; }

        /// <summary>
        /// 8501/8502: frequencies and analog outputs follow the input and output states
        /// </summary>
        public bool Analog { get; private set; }

        /// <summary>
        /// The profile of a product: 8903, 8501, 8502 or 8901 (the 8902 variants: 8901's with their model code)
        /// </summary>
        public static RelayProfile For(string product)
        {
            switch (product)
            {
                case "8903":
                    return new RelayProfile
                    {
                        Name = product, ModelCode = 6, CrcWriteAddress = 376, CrcReadAddress = 432, FirmwareAddress = 378,
                        MonitorAddress = 380, MonitorLength = 32, StatusAddress = 412, StatusLength = 20,
                        FbAddress = 72, FbLength = 12, FbCount = 24, IoWidth = 2, InputsOn = 0x03FF, OutputsOn = 0x003C
                    };
                case "8501":
                case "8502":
                    return new RelayProfile
                    {
                        Name = product, ModelCode = (byte)(product == "8501" ? 0x15 : 22), CrcWriteAddress = 438,
                        CrcReadAddress = 504, FirmwareAddress = 440, MonitorAddress = 444, MonitorLength = 40,
                        StatusAddress = 484, StatusLength = 20, FbAddress = 100, FbLength = 16, FbCount = 18,
                        IoWidth = 1, InputsOn = 0x1F, OutputsOn = 0x3F, Analog = true
                    };
                case "8901":
                    // 8901's status is read through CCommData_MonitorStatus_8901, which is 8903's status by name:
                    // the same address and layout
                    return new RelayProfile
                    {
                        Name = product, ModelCode = 1, CrcWriteAddress = 0xCC, CrcReadAddress = 0xFA, FirmwareAddress = 0xCE,
                        MonitorAddress = 0xD2, MonitorLength = 24, StatusAddress = 412, StatusLength = 20,
                        FbAddress = 0x18, FbLength = 10, FbCount = 18, IoWidth = 2, InputsOn = 0x003F, OutputsOn = 0x003E
                    };
                default:
                    throw new ArgumentException("unknown product " + product + " (8903, 8501, 8502 or 8901)");
            }
        }

        /// <summary>
        /// The same map with another model code (the 8902 variants share 8901's map)
        /// </summary>
        public RelayProfile WithModelCode(byte modelCode)
        {
            RelayProfile profile = (RelayProfile)MemberwiseClone();
            profile.ModelCode = modelCode;
            return profile;
        }
    }
}
