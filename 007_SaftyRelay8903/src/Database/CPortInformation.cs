/*
 * Holds the names of a port and its four pins together with the module connected to it, raising a
 * change notification from every property so that bound labels and images update. Setting the
 * connected module decides which image to show: the module's own image, or a blank-port picture
 * when it has none.
 */
namespace SaftyRelay8903.Database
{
    using LocalTool.BaseINotify;
    using LocalTool.Tools;
    using System.Windows.Media;
    using System.Xml.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    public class CPortInformation : BaseModel
    {
        private string _portName;
        public string m_PortName
        {
            get { return _portName; }
            set { _portName = value; OnPropertyChanged("m_PortName"); }
        }

        private string _pinName_1;
        public string m_PinName_1
        {
            get { return _pinName_1; }
            set { _pinName_1 = value; OnPropertyChanged("m_PinName_1"); }
        }

        private string _pinName_2;
        public string m_PinName_2
        {
            get { return _pinName_2; }
            set { _pinName_2 = value; OnPropertyChanged("m_PinName_2"); }
        }

        private string _pinName_3;
        public string m_PinName_3
        {
            get { return _pinName_3; }
            set { _pinName_3 = value; OnPropertyChanged("m_PinName_3"); }
        }

        private string _pinName_4;
        public string m_PinName_4
        {
            get { return _pinName_4; }
            set { _pinName_4 = value; OnPropertyChanged("m_PinName_4"); }
        }

        /// <summary>
        /// The setter reads value.m_ModuleImage, so it must be given a non-null module.
        /// </summary>
        private CModuleBase ConnectedModule;
        public CModuleBase m_ConnectedModule
        {
            get { return ConnectedModule; }
            set
            {
                ConnectedModule = value;
                // Without a module image, the blank-port picture is loaded as the unconnected
                // image and the connected image is cleared. With one, only the connected image
                // changes and the unconnected image keeps its earlier value.
                if (ConnectedModule.m_ModuleImage == null)
                {
              
                        m_UnConnectedModuleImage = CImageTool.ReadSvgImage(@"Icons\svgsources\", "blankPort");
                        ConnectedModuleImage = null;
                }
                else
                {
                    ConnectedModuleImage = ConnectedModule.m_ModuleImage;
                }

                OnPropertyChanged("m_ConnectedModule");
            }
        }
        private DrawingImage UnconnectedModuleImage;
        public DrawingImage m_UnConnectedModuleImage
        {
            get { return UnconnectedModuleImage; }
            set { UnconnectedModuleImage = value; OnPropertyChanged("m_UnConnectedModuleImage"); }
        }

        private DrawingImage connectedModuleImage;
        public DrawingImage ConnectedModuleImage
        {
            get { return connectedModuleImage; }
            set { connectedModuleImage = value; OnPropertyChanged("ConnectedModuleImage"); }
        }

        public CPortInformation(string portName, string pinName_1, string pinName_2, string pinName_3, string pinName_4)
        {

            m_PortName = portName;
            m_PinName_1 = pinName_1;
            m_PinName_2 = pinName_2;
            m_PinName_3 = pinName_3;
            m_PinName_4 = pinName_4;
            // Goes through the property setter, so a new port starts with its image state already
            // chosen from a fresh module.
            m_ConnectedModule = new CModuleBase();
        }
        /// <summary>
        /// Copies only the five names, raising a notification for each; the connected module and
        /// both images stay as they were.
        /// </summary>
        public void SetInformation(CPortInformation cPortInformation)
        {
            m_PortName = cPortInformation.m_PortName;
            m_PinName_1 = cPortInformation.m_PinName_1;
            m_PinName_2 = cPortInformation.m_PinName_2;
            m_PinName_3 = cPortInformation.m_PinName_3;
            m_PinName_4 = cPortInformation.m_PinName_4;
        }
        /// <summary>
        /// Leaves every name, the connected module and both images null, unlike the five-argument
        /// constructor.
        /// </summary>
        public CPortInformation()
        {

        }
    }
}
