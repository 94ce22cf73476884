/*
 * Builds the relay's port panel: one channel tile per input and output port, each placed at fixed
 * coordinates by its display name. Every tile is a drag source and a drop target tied to the view
 * model's drop command. When a drag starts, the command's CanExecute is checked against every
 * registered tile, and an adorner is shown on each tile that would accept the drop. The adorner is
 * hidden when the drag ends. The drag handlers are attached on Loaded and detached on Unloaded,
 * because the draggable is reached through the type rather than through this view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CZDragDrop;
using SaftyRelay8903.Database;
using SaftyRelay8903.WorkviewOperation;

namespace SaftyRelay8903.View.ModuleView
{
	public partial class ModuleView_8903 : UserControl, IModuleView
	{
		private CCanvasEngine m_cCanvasEngine;

		private ModuleViewVM m_ModuleViewVM;

		public ModuleView_8903(Product.CProductBase cProductBase, CCanvasEngine cCanvasEngine)
		{
			this.InitializeComponent();
			this.m_cCanvasEngine = cCanvasEngine;
			this.m_ModuleViewVM = new ModuleViewVM(cCanvasEngine);
			this.Init();
			this.Loaded += (s, e) =>
			{
				DragSource.m_Draggable.Event_OnDragStart += this.M_Draggable_Event_OnDragStart;
				DragSource.m_Draggable.Event_OnDragEnd += this.DropTarget_Event_OnDragEnd;
			};
			this.Unloaded += (s, e) =>
			{
				DragSource.m_Draggable.Event_OnDragStart -= this.M_Draggable_Event_OnDragStart;
				DragSource.m_Draggable.Event_OnDragEnd -= this.DropTarget_Event_OnDragEnd;
			};
			this.strModelName.Text = cProductBase.m_strModelName;
		}

		/// <summary>
		/// Clearing both panels and the target list first lets this run again without leaving
		/// duplicate tiles.
		/// </summary>
		public void Init()
		{
			this.port_uppanel.Children.Clear();
			this.Bottom_panel.Children.Clear();
			this.m_ModuleViewVM.DropTargetUIelementList.Clear();
			foreach (CModuleBase cModuleBase in this.m_cCanvasEngine.m_cModuleCollection.GetAllInputPort())
			{
				CModuleBase_InputPort cModuleBase_InputPort = cModuleBase as CModuleBase_InputPort;
				if (cModuleBase_InputPort != null)
				{
					ChannelTemplate channelTemplate = new ChannelTemplate();
					channelTemplate.Width = 50.0;
					channelTemplate.Height = 40.0;
					channelTemplate.m_ChannelName.Text = cModuleBase_InputPort.m_cPortInformation.m_PortName;
					this.SetLocation(channelTemplate, cModuleBase_InputPort);
					// The connected image comes from the port information's ConnectedModuleImage.
					// The unconnected images added by the placement helpers are bound separately.
					channelTemplate.m_ConnecttedImage.SetBinding(Image.SourceProperty, new Binding("ConnectedModuleImage")
					{
						Source = cModuleBase_InputPort.m_cPortInformation
					});
					DragSource.SetDragSourceWithChannel(channelTemplate.Item, cModuleBase_InputPort);
					DragSource.m_Draggable.Event_OnDragStart += this.M_Draggable_Event_OnDragStart;
					DragSource.m_Draggable.Event_OnDragEnd += this.DropTarget_Event_OnDragEnd;
					DropTarget.SetOnDrop(channelTemplate.Item, this.m_ModuleViewVM.OnDropChannel);
					DropTarget.SetDroptargetChannel(channelTemplate.Item, cModuleBase_InputPort);
					// Only tiles recorded here are examined when a drag starts.
					this.m_ModuleViewVM.DropTargetUIelementList.Add(channelTemplate.Item);
				}
			}
			foreach (CModuleBase cModuleBase2 in this.m_cCanvasEngine.m_cModuleCollection.GetAllOutputPort())
			{
				CModuleBase_OutputPort cModuleBase_OutputPort = cModuleBase2 as CModuleBase_OutputPort;
				if (cModuleBase_OutputPort != null)
				{
					ChannelTemplate channelTemplate2 = new ChannelTemplate();
					channelTemplate2.Width = 50.0;
					channelTemplate2.Height = 40.0;
					channelTemplate2.m_ChannelName.Text = cModuleBase_OutputPort.m_cPortInformation.m_PortName;
					this.SetLocation(channelTemplate2, cModuleBase_OutputPort);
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

		private void DropTarget_Event_OnDragEnd()
		{
			this.m_ModuleViewVM.HideAdorner();
		}

		/// <summary>
		/// Each drop target is tested by pairing the dragged element's channel with that target's
		/// channel. Only targets the command accepts get an adorner.
		/// </summary>
		private void M_Draggable_Event_OnDragStart(UIElement uIElement)
		{
			foreach (UIElement target in this.m_ModuleViewVM.DropTargetUIelementList)
			{
				if (this.m_ModuleViewVM.OnDropChannel.CanExecute(new DropEventArgs
				{
					m_DragChannel = DragSource.GetDragSourceWithChannel(uIElement),
					m_DropChannel = DropTarget.GetDroptargetChannel(target)
				}))
				{
					this.m_ModuleViewVM.CreateAdorner(target);
					this.m_ModuleViewVM.ShowAdorner();
				}
			}
		}

		/// <summary>
		/// Maps a display name to a panel and a position. For example, "CH5" goes to the bottom
		/// panel at left 191, top 82, and "OUT3" goes to the bottom panel at left 68, top 125. A
		/// name that isn't listed leaves the tile off both panels, although Init still registers it
		/// for drag and drop.
		/// </summary>
		private void SetLocation(ChannelTemplate uIElement, CModuleBase cModuleBase)
		{
			switch (cModuleBase.m_DisplayName)
			{
			case "CH1":
				this.PlaceChannel(uIElement, cModuleBase, this.port_uppanel, 143.0, 38.0);
				break;
			case "CH2":
				this.PlaceChannel(uIElement, cModuleBase, this.port_uppanel, 191.0, 38.0);
				break;
			case "CH3":
				this.PlaceChannel(uIElement, cModuleBase, this.port_uppanel, 143.0, 82.0);
				break;
			case "CH4":
				this.PlaceChannel(uIElement, cModuleBase, this.Bottom_panel, 143.0, 82.0);
				break;
			case "CH5":
				this.PlaceChannel(uIElement, cModuleBase, this.Bottom_panel, 191.0, 82.0);
				break;
			case "CH6":
				this.PlaceChannel(uIElement, cModuleBase, this.Bottom_panel, 143.0, 125.0);
				break;
			case "CH7":
				this.PlaceChannel(uIElement, cModuleBase, this.Bottom_panel, 191.0, 125.0);
				break;
			case "CH8":
				this.PlaceChannel(uIElement, cModuleBase, this.port_uppanel, 67.0, 38.0);
				break;
			case "CH9":
				this.PlaceChannel(uIElement, cModuleBase, this.port_uppanel, 20.0, 82.0);
				break;
			case "CH10":
				this.PlaceChannel(uIElement, cModuleBase, this.Bottom_panel, 67.0, 82.0);
				break;
			case "OUT1":
				this.PlaceOutput(uIElement, cModuleBase, 20.0);
				break;
			case "OUT2":
				this.PlaceOutput(uIElement, cModuleBase, 44.0);
				break;
			case "OUT3":
				this.PlaceOutput(uIElement, cModuleBase, 68.0);
				break;
			case "OUT4":
				this.PlaceOutput(uIElement, cModuleBase, 91.0);
				break;
			}
		}

		/// <summary>
		/// Adds two unconnected-state images to the tile before positioning it on the given panel.
		/// </summary>
		private void PlaceChannel(ChannelTemplate uIElement, CModuleBase cModuleBase, Canvas panel, double left, double top)
		{
			uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
			uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
			panel.Children.Add(uIElement);
			Canvas.SetLeft(uIElement, left);
			Canvas.SetTop(uIElement, top);
		}

		/// <summary>
		/// Narrows the tile from the 50 set in Init to 26, gives it a single image, and places it
		/// in the bottom row at top 125.
		/// </summary>
		private void PlaceOutput(ChannelTemplate uIElement, CModuleBase cModuleBase, double left)
		{
			uIElement.Width = 26.0;
			uIElement.Height = 40.0;
			uIElement.m_ChannelPanel.Children.Add(this.GetImage(cModuleBase));
			this.Bottom_panel.Children.Add(uIElement);
			Canvas.SetLeft(uIElement, left);
			Canvas.SetTop(uIElement, 125.0);
		}

		/// <summary>
		/// Returns an image with a 3-pixel margin on the left and right. Its source is bound to the
		/// port information's unconnected image for input and output ports. Any other module type
		/// gets an image with no binding.
		/// </summary>
		private Image GetImage(CModuleBase cModuleBase)
		{
			Image result = new Image
			{
				Margin = new Thickness(3.0, 0.0, 3.0, 0.0)
			};
			CModuleBase_InputPort cModuleBase_InputPort = cModuleBase as CModuleBase_InputPort;
			if (cModuleBase_InputPort != null)
			{
				result.SetBinding(Image.SourceProperty, new Binding("m_UnConnectedModuleImage")
				{
					Source = cModuleBase_InputPort.m_cPortInformation
				});
			}
			else
			{
				CModuleBase_OutputPort cModuleBase_OutputPort = cModuleBase as CModuleBase_OutputPort;
				if (cModuleBase_OutputPort != null)
				{
					result.SetBinding(Image.SourceProperty, new Binding("m_UnConnectedModuleImage")
					{
						Source = cModuleBase_OutputPort.m_cPortInformation
					});
				}
			}
			return result;
		}
	}
}
