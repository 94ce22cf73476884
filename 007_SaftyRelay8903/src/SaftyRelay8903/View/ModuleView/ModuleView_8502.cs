/*
 * Builds the on-screen layout of one module's ports and wires them for drag-and-drop connection.
 * For every input and output port in the canvas engine's module collection, Init creates a
 * ChannelTemplate, lets SetLocation place it on the upper or bottom panel at fixed coordinates
 * with pin images, and binds its connection image to the port's information object. Each
 * template's Item is registered as both a drag source and a drop target carrying its port, and is
 * added to the view model's target list. When a drag starts, every listed target whose drop the
 * view model's OnDropChannel command accepts gets an adorner, and ending the drag hides it.
 */
using CZDragDrop;
using SaftyRelay8903.Database;
using SaftyRelay8903.Product;
using SaftyRelay8903.WorkviewOperation;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SaftyRelay8903.View.ModuleView
{
    public partial class ModuleView_8502 : UserControl, IModuleView
    {
        /// <summary>
        /// Supplies the module collection whose ports Init turns into channel templates.
        /// </summary>
        private CCanvasEngine m_cCanvasEngine;
        /// <summary>
        /// Created from the same canvas engine; it keeps the list of drop targets, the
        /// OnDropChannel command and the adorner shown while dragging.
        /// </summary>
        private ModuleViewVM m_ModuleViewVM;
        /// <summary>
        /// The order matters: InitializeComponent creates port_uppanel, Bottom_panel and
        /// strModelName, and both fields must be set before Init reads the engine and fills the
        /// view model's target list.
        /// </summary>
        public ModuleView_8502(CProductBase cProductBase,CCanvasEngine cCanvasEngine)
        {
           InitializeComponent();
            m_cCanvasEngine = cCanvasEngine;
            m_ModuleViewVM = new ModuleViewVM(cCanvasEngine);
            Init();
            // Drag handlers are attached while the control is in the visual tree and detached on
            // Unloaded, so the shared DragSource.m_Draggable does not keep calling into a removed
            // view.
            Loaded += (s, e) =>
            {
                DragSource.m_Draggable.Event_OnDragStart += this.M_Draggable_Event_OnDragStart;
                DragSource.m_Draggable.Event_OnDragEnd += this.DropTarget_Event_OnDragEnd;
            };
            Unloaded += (s, e) =>
            {
                DragSource.m_Draggable.Event_OnDragStart -= this.M_Draggable_Event_OnDragStart;
                DragSource.m_Draggable.Event_OnDragEnd -= this.DropTarget_Event_OnDragEnd;
            };
            strModelName.Text = cProductBase.m_strModelName;
        }
        public void Init()
        {
            // Clearing both panels lets Init rebuild the templates without leaving older ones on
            // screen.
            this.port_uppanel.Children.Clear();
            this.Bottom_panel.Children.Clear();
            // The cast skips any item from GetAllInputPort that is not a CModuleBase_InputPort.
            foreach (CModuleBase cModuleBase in this.m_cCanvasEngine.m_cModuleCollection.GetAllInputPort())
            {
                CModuleBase_InputPort cModuleBase_InputPort = cModuleBase as CModuleBase_InputPort;
                if (cModuleBase_InputPort != null)
                {
                    ChannelTemplate channelTemplate = new ChannelTemplate();
                    // 50 by 40 is the default size; SetLocation widens the CH2 and OUT1/OUT2
                    // templates to 100.
                    channelTemplate.Width = 50.0;
                    channelTemplate.Height = 40.0;
                    channelTemplate.m_ChannelName.Text = cModuleBase_InputPort.m_cPortInformation.m_PortName;
                    // A port whose display name matches no case in SetLocation is added to neither
                    // panel, yet it is still registered below as a drag source and drop target.
                    SetLocation(channelTemplate, cModuleBase_InputPort);
                    // The connected image follows the ConnectedModuleImage property of the port's
                    // information object, which is the binding source.
                    channelTemplate.m_ConnecttedImage.SetBinding(Image.SourceProperty, new Binding("ConnectedModuleImage")
                    {
                        Source = cModuleBase_InputPort.m_cPortInformation
                    });
                    // Storing the port on Item is what lets GetDragSourceWithChannel and
                    // GetDroptargetChannel recover it during a drag.
                    DragSource.SetDragSourceWithChannel(channelTemplate.Item, cModuleBase_InputPort);
                    DragSource.m_Draggable.Event_OnDragStart += this.M_Draggable_Event_OnDragStart;
                    DragSource.m_Draggable.Event_OnDragEnd += this.DropTarget_Event_OnDragEnd;
                    DropTarget.SetOnDrop(channelTemplate.Item, this.m_ModuleViewVM.OnDropChannel);
                    DropTarget.SetDroptargetChannel(channelTemplate.Item, cModuleBase_InputPort);
                    // Only elements in this list are tested as candidate targets when a drag
                    // starts.
                    this.m_ModuleViewVM.DropTargetUIelementList.Add(channelTemplate.Item);
                }
            }
            // Output ports get the same template, binding and drag-and-drop setup as the input
            // ports above.
            foreach (CModuleBase cModuleBase2 in this.m_cCanvasEngine.m_cModuleCollection.GetAllOutputPort())
            {
                CModuleBase_OutputPort cModuleBase_OutputPort = cModuleBase2 as CModuleBase_OutputPort;
                if (cModuleBase_OutputPort != null)
                {
                    ChannelTemplate channelTemplate2 = new ChannelTemplate();
                    channelTemplate2.Width = 50.0;
                    channelTemplate2.Height = 40.0;
                    channelTemplate2.m_ChannelName.Text = cModuleBase_OutputPort.m_cPortInformation.m_PortName;
                    SetLocation(channelTemplate2, cModuleBase_OutputPort);
                    channelTemplate2.m_ConnecttedImage.SetBinding(Image.SourceProperty, new Binding("ConnectedModuleImage")
                    {
                        Source = cModuleBase_OutputPort.m_cPortInformation
                    });
                    DragSource.SetDragSourceWithChannel(channelTemplate2.Item, cModuleBase_OutputPort);
                    DragSource.m_Draggable.Event_OnDragStart += this.M_Draggable_Event_OnDragStart;
                    DragSource.m_Draggable.Event_OnDragEnd += this.DropTarget_Event_OnDragEnd;
                    DropTarget.SetOnDrop(channelTemplate2.Item, this.m_ModuleViewVM.OnDropChannel);
                    DropTarget.SetDroptargetChannel(channelTemplate2.Item, cModuleBase_OutputPort);
                    this.m_ModuleViewVM.DropTargetUIelementList.Add(channelTemplate2.Item);
                }
            }
        }
        /// <summary>
        /// The display name picks the panel, the Canvas position and how many unconnected pin
        /// images the template shows: two for narrow channels, four for the 100-wide ones. For
        /// example, "CH2" becomes 100 by 40 with four images on the upper panel at left 143, top
        /// 38.
        /// </summary>
        private void SetLocation(ChannelTemplate uIElement, CModuleBase cModuleBase)
        {
            string displayName = cModuleBase.m_DisplayName;
            switch (displayName)
            {
                // CH1 sits below CH2 on the upper panel, at left 143, top 82.
                case "CH1":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143.0);
                    Canvas.SetTop(uIElement, 82.0);
                    return;
                case "CH2":
                    uIElement.Width = 100.0;
                    uIElement.Height = 40.0;
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143.0);
                    Canvas.SetTop(uIElement, 38.0);
                    return;
                case "CH3":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 191.0);
                    Canvas.SetTop(uIElement, 82.0);
                    return;
                // A single template stands for both outputs, so it is double width with four pin
                // images, at left 143, top 125 on the bottom panel.
                case "OUT1/OUT2":
                    uIElement.Width = 100.0;
                    uIElement.Height = 40.0;
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 143.0);
                    Canvas.SetTop(uIElement, 125.0);
                    return;
                case "OUT3":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 20.0);
                    Canvas.SetTop(uIElement, 38.0);
                    return;
                case "OUT4":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.port_uppanel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 67.0);
                    Canvas.SetTop(uIElement, 38.0);
                    return;
                case "AOUT1":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 20.0);
                    Canvas.SetTop(uIElement, 82.0);
                    return;
                case "AOUT2":
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
                    this.Bottom_panel.Children.Add(uIElement);
                    Canvas.SetLeft(uIElement, 67.0);
                    Canvas.SetTop(uIElement, 82.0);
                    return;
            }
        }
        /// <summary>
        /// Each call returns a new Image, because one element can be a child of only one panel, so
        /// each pin needs its own. A 3-pixel left and right margin spaces the pins apart.
        /// </summary>
        private Image GetImage(CModuleBase cModuleBase)
        {
            Image image = new Image
            {
                Margin = new Thickness(3.0, 0.0, 3.0, 0.0)
            };
            CModuleBase_InputPort cModuleBase_InputPort = cModuleBase as CModuleBase_InputPort;
            if (cModuleBase_InputPort != null)
            {
                // Every pin shows the port's m_UnConnectedModuleImage. A module that is neither an
                // input nor an output port gets an image with no binding, so it shows nothing.
                image.SetBinding(Image.SourceProperty, new Binding("m_UnConnectedModuleImage")
                {
                    Source = cModuleBase_InputPort.m_cPortInformation
                });
            }
            else
            {
                CModuleBase_OutputPort cModuleBase_OutputPort = cModuleBase as CModuleBase_OutputPort;
                if (cModuleBase_OutputPort != null)
                {
                    image.SetBinding(Image.SourceProperty, new Binding("m_UnConnectedModuleImage")
                    {
                        Source = cModuleBase_OutputPort.m_cPortInformation
                    });
                }
            }
            return image;
        }
        /// <summary>
        /// Removes the drop-target highlighting that M_Draggable_Event_OnDragStart showed.
        /// </summary>
        private void DropTarget_Event_OnDragEnd()
        {
            m_ModuleViewVM.HideAdorner();
        }
        /// <summary>
        /// Pairs the dragged element's port with each registered target's port in a DropEventArgs
        /// and asks the view model's OnDropChannel command whether that drop is allowed. The
        /// dragged element is itself in the list, so whether it highlights itself depends on
        /// CanExecute.
        /// </summary>
        private void M_Draggable_Event_OnDragStart(UIElement uIElement)
        {
            foreach (UIElement _uIElement in m_ModuleViewVM.DropTargetUIelementList)
            {
                var dropEventArgs = new DropEventArgs
                {
                    m_DragChannel = DragSource.GetDragSourceWithChannel(uIElement),
                    m_DropChannel = DropTarget.GetDroptargetChannel(_uIElement)
                };
                // Only targets that would accept the drop get an adorner, so the user sees which
                // ports the dragged channel can connect to.
                if(m_ModuleViewVM.OnDropChannel.CanExecute(dropEventArgs))
                {
                    m_ModuleViewVM.CreateAdorner(_uIElement);
                    m_ModuleViewVM.ShowAdorner();
                }
            }
        }
    }
}
