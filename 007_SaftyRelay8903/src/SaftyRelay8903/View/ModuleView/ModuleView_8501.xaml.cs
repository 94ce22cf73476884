/*
 * Builds the module picture for one product: one ChannelTemplate for each input and output port,
 * placed at fixed coordinates chosen by the port's display name. Each template is registered both
 * as a drag source and as a drop target carrying its port, and each uses the view model's drop
 * command. When a drag starts, every registered target is tested with the command's CanExecute,
 * and passing targets get an adorner. When the drag ends, all adorners are removed. Connected and
 * unconnected images come from bindings on each port's m_cPortInformation.
 */
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using SaftyRelay8903.WorkviewOperation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;

namespace SaftyRelay8903.View.ModuleView
{
    /// <summary>
    /// ModuleView_8501.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleView_8501 : UserControl, IModuleView
    {
        private CCanvasEngine m_cCanvasEngine;
        private ModuleViewVM m_ModuleViewVM;

        /// <summary>
        /// The engine and view model are assigned before Init because Init reads both.
        /// </summary>
        public ModuleView_8501(CProductBase cProductBase, CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();
            m_cCanvasEngine = cCanvasEngine;
            m_ModuleViewVM = new ModuleViewVM(cCanvasEngine);
            Init();
            Loaded += (s, e) =>
            {
                // These subscriptions to the shared static draggable are added on Loaded and
                // removed on Unloaded, pairing them with the control's time in the visual tree.
                CZDragDrop.DragSource.m_Draggable.Event_OnDragStart += M_Draggable_Event_OnDragStart;
                CZDragDrop.DragSource.m_Draggable.Event_OnDragEnd += DropTarget_Event_OnDragEnd;
            };
            Unloaded += (s, e) =>
            {
                CZDragDrop.DragSource.m_Draggable.Event_OnDragStart -= M_Draggable_Event_OnDragStart;
                CZDragDrop.DragSource.m_Draggable.Event_OnDragEnd -= DropTarget_Event_OnDragEnd;
            };
            strModelName.Text = cProductBase.m_strModelName;
        }
        /// <summary>
        /// Both panels are cleared first so a repeat call does not stack a second set of templates
        /// on the first.
        /// </summary>
        public void Init()
        {
            port_uppanel.Children.Clear();
            Bottom_panel.Children.Clear();
            foreach (var item in m_cCanvasEngine.m_cModuleCollection.GetAllInputPort())
            {
                // Only items that are CModuleBase_InputPort get a template; other items returned
                // by GetAllInputPort are skipped.
                if (item is CModuleBase_InputPort cModuleBase_InputPort)
                {
                    ChannelTemplate uIElement = new ChannelTemplate();
                    // Default input size; the CH6 case in SetLocation overrides it to 100 wide.
                    uIElement.Width = 50;
                    uIElement.Height = 40;
                    uIElement.m_ChannelName.Text = cModuleBase_InputPort.m_cPortInformation.m_PortName;
                    SetLocation(uIElement, cModuleBase_InputPort);
                    // nameof yields only the last identifier, so the path is ConnectedModuleImage
                    // resolved against m_cPortInformation as Source.
                    uIElement.m_ConnecttedImage.SetBinding(Image.SourceProperty, new Binding()
                    {
                        Source = cModuleBase_InputPort.m_cPortInformation,
                        Path = new PropertyPath(nameof(cModuleBase_InputPort.m_cPortInformation.ConnectedModuleImage)),
                    });

                    // Ties the template's Item to its port, so a drag from it can later be traced
                    // back to that port.
                    CZDragDrop.DragSource.SetDragSourceWithChannel(uIElement.Item, cModuleBase_InputPort);
                    // Every port handled adds one more subscription of the same handlers to the
                    // shared draggable events.
                    CZDragDrop.DragSource.m_Draggable.Event_OnDragStart += M_Draggable_Event_OnDragStart;
                    CZDragDrop.DragSource.m_Draggable.Event_OnDragEnd += DropTarget_Event_OnDragEnd;

                    // Drops on this item run the view model's command, and the port registered on
                    // the next line becomes the drop channel.
                    CZDragDrop.DropTarget.SetOnDrop(uIElement.Item, m_ModuleViewVM.OnDropChannel);
                    CZDragDrop.DropTarget.SetDroptargetChannel(uIElement.Item, cModuleBase_InputPort);

                    // Drag-start probing walks this list, so only items added here can be
                    // highlighted.
                    m_ModuleViewVM.DropTargetUIelementList.Add(uIElement.Item);
                }
            }
            foreach (var item in m_cCanvasEngine.m_cModuleCollection.GetAllOutputPort())
            {
                if (item is CModuleBase_OutputPort cModuleBase_OutputPort)
                {
                    // No size is set for output templates here; OUT1/OUT2 and OUT3 to OUT6 set it
                    // in SetLocation, and any other name keeps the template's own size.
                    ChannelTemplate uIElement = new ChannelTemplate();
                    uIElement.m_ChannelName.Text = cModuleBase_OutputPort.m_cPortInformation.m_PortName;
                    SetLocation(uIElement, cModuleBase_OutputPort);
                    uIElement.m_ConnecttedImage.SetBinding(Image.SourceProperty, new Binding()
                    {
                        Source = cModuleBase_OutputPort.m_cPortInformation,
                        Path = new PropertyPath(nameof(cModuleBase_OutputPort.m_cPortInformation.ConnectedModuleImage)),
                    });

                    CZDragDrop.DragSource.SetDragSourceWithChannel(uIElement.Item, cModuleBase_OutputPort);
                    CZDragDrop.DragSource.m_Draggable.Event_OnDragStart += M_Draggable_Event_OnDragStart;
                    CZDragDrop.DragSource.m_Draggable.Event_OnDragEnd += DropTarget_Event_OnDragEnd;

                    CZDragDrop.DropTarget.SetOnDrop(uIElement.Item, m_ModuleViewVM.OnDropChannel);
                    CZDragDrop.DropTarget.SetDroptargetChannel(uIElement.Item, cModuleBase_OutputPort);

                    m_ModuleViewVM.DropTargetUIelementList.Add(uIElement.Item);
                }
            }
        }

        private void DropTarget_Event_OnDragEnd()
        {
            // Removing the adorners also empties the shared static list, ready for the next drag.
            m_ModuleViewVM.HideAdorner();
        }

        /// <summary>
        /// Receives the element being dragged and checks every registered target against it.
        /// </summary>
        private void M_Draggable_Event_OnDragStart(UIElement uIElement)
        {
            foreach (var item in m_ModuleViewVM.DropTargetUIelementList)
            {
                var dargsource = CZDragDrop.DragSource.GetDragSourceWithChannel(uIElement);
                var dargtarget = CZDragDrop.DropTarget.GetDroptargetChannel(item);
                // Builds the same DropEventArgs shape the drop command receives, so CanExecute
                // judges this pair exactly as a real drop would.
                CZDragDrop.DropEventArgs dargso = new CZDragDrop.DropEventArgs() { m_DragChannel = dargsource, m_DropChannel = dargtarget };
                if (m_ModuleViewVM.OnDropChannel.CanExecute(dargso))
                {
                    // ShowAdorner runs after each creation and updates all adorners queued so far,
                    // not only the new one.
                    m_ModuleViewVM.CreateAdorner(item);
                    m_ModuleViewVM.ShowAdorner();
                }
            }
        }

        /// <summary>
        /// Chooses panel, image count, size and position from the display name. For example, "CH6"
        /// gets four images, a 100×40 size and Left 143, Top 38 in port_uppanel, while "OUT3" gets
        /// one image, 26×40, at Left 20, Top 125 in Bottom_panel.
        /// </summary>
        private void SetLocation(ChannelTemplate uIElement, CModuleBase cModuleBase)
        {
            var DisplayName = cModuleBase.m_DisplayName;
            switch (DisplayName)
            {

                case "CH1":
                    // Two images are added for CH1 to CH5, four for CH6 and OUT1/OUT2, and one for
                    // OUT3 to OUT6.
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 191);
                    Canvas.SetTop(uIElement, 82);
                    break;
                case "CH2":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 20);
                    Canvas.SetTop(uIElement, 82);
                    break;
                case "CH3":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 68);
                    Canvas.SetTop(uIElement, 38);
                    break;
                case "CH4":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 68);
                    Canvas.SetTop(uIElement, 82);
                    break;
                case "CH5":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143);
                    Canvas.SetTop(uIElement, 82);
                    break;
                case "CH6":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.Width = 100;
                    uIElement.Height = 40;
                    port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143);
                    Canvas.SetTop(uIElement, 38);
                    break;
                case "OUT1/OUT2":
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    uIElement.Width = 100;
                    uIElement.Height = 40;
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143);
                    Canvas.SetTop(uIElement, 125);
                    break;
                case "OUT3":
                    uIElement.Width = 26;
                    uIElement.Height = 40;
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 20);
                    Canvas.SetTop(uIElement, 125);
                    break;
                case "OUT4":
                    uIElement.Width = 26;
                    uIElement.Height = 40;
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 44);
                    Canvas.SetTop(uIElement, 125);
                    break;
                case "OUT5":
                    uIElement.Width = 26;
                    uIElement.Height = 40;
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 68);
                    Canvas.SetTop(uIElement, 125);
                    break;
                case "OUT6":
                    uIElement.Width = 26;
                    uIElement.Height = 40;
                    uIElement.m_ChannelPanel.Children.Add(GetImage(cModuleBase));
                    Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 91);
                    Canvas.SetTop(uIElement, 125);
                    break;
                // Unmatched names leave the template outside both panels, so it is not shown, but
                // it is still registered as a drag source and drop target in Init.
                default:
                    break;
            }
        }

        /// <summary>
        /// Each image is bound to the port's m_UnConnectedModuleImage, while the template's own
        /// m_ConnecttedImage is bound to ConnectedModuleImage in Init.
        /// </summary>
        private Image GetImage(CModuleBase cModuleBase)
        {
            var Image_0 = new Image()
            {
                Margin = new Thickness(3, 0, 3, 0)
            };
            if (cModuleBase is CModuleBase_InputPort cModuleBase_InputPort)
            {

                Image_0.SetBinding(Image.SourceProperty, new Binding()
                {
                    Source = cModuleBase_InputPort.m_cPortInformation,
                    Path = new PropertyPath(nameof(cModuleBase_InputPort.m_cPortInformation.m_UnConnectedModuleImage)),
                });
            }
            else if (cModuleBase is CModuleBase_OutputPort cModuleBase_OutputPort)
            {
                Image_0.SetBinding(Image.SourceProperty, new Binding()
                {
                    Source = cModuleBase_OutputPort.m_cPortInformation,
                    Path = new PropertyPath(nameof(cModuleBase_OutputPort.m_cPortInformation.m_UnConnectedModuleImage)),
                });
            }
            // A module that is neither kind of port gets an image with no source binding.
            return Image_0;
        }
    }
}
