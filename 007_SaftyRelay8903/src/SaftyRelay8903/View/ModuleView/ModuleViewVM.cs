/*
 * Lets the user drag a port channel onto another port channel of the same kind and rebind the
 * connected sensor or executor to the new port. DelegateCommand wraps the drop handler and its
 * check in an ICommand. ModuleViewVM.OnDropChannel supplies that command: its CanExecute half is
 * also probed at drag start to find valid targets, and its Execute half performs the move through
 * the canvas engine. Valid targets are marked with adorners held in a static list, which is filled
 * while a drag starts and emptied by HideAdorner when it ends.
 */
using SaftyRelay8903.Database;
using SaftyRelay8903.WorkviewOperation;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SaftyRelay8903.View.ModuleView
{
    /// <summary>
    /// Generic ICommand that forwards Execute to an Action&lt;T&gt; and CanExecute to an optional
    /// predicate.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute = null;
        /// <summary>
        /// The predicate takes object rather than T, so it receives the command parameter uncast.
        /// </summary>
        private readonly Predicate<Object> _canExecute = null;
        public event EventHandler CanExecuteChanged;
        private System.Collections.Generic.List<WeakReference> canExecuteChangedHandlers;

        public DelegateCommand(Action<T> execute) : this(execute, null)
        {

        }
        public DelegateCommand(Action<T> execute, Predicate<Object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always executable.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // The parameter must be a T or null; any other type makes this cast throw
            // InvalidCastException.
            _execute((T)parameter);
        }
    }

    public class ModuleViewVM
    {
        private CCanvasEngine m_cCanvasEngine;
        public List<UIElement> DropTargetUIelementList = new List<UIElement>();
        public ModuleViewVM(CCanvasEngine cCanvasEngine)
        {
            m_cCanvasEngine = cCanvasEngine;
        }

        /// <summary>
        /// Each read builds a new command around the same two methods, so the drop binding and the
        /// drag-start probe use separate but equivalent instances.
        /// </summary>
        public ICommand OnDropChannel
        {
            get
            {
                return new DelegateCommand<CZDragDrop.DropEventArgs>(ExecuteDropChannel, CanExecuteDropChannel);
            }
        }

        /// <summary>
        /// Input target with input source moves a sensor; output target with output source moves an
        /// executor. Any other pairing does nothing, and args must be a DropEventArgs or the first
        /// member access throws.
        /// </summary>
        private void ExecuteDropChannel(object args)
        {
            var DragChannel = args as CZDragDrop.DropEventArgs;

            var DropTargetPort = DragChannel.m_DropChannel as CModuleInputPort;
            if (DropTargetPort != null)
            {

                var SourcePort = DragChannel.m_DragChannel as CModuleInputPort;
                if (SourcePort != null)
                {
                    // The module on the dragged input port must be a CModuleBase_Sensor, or this
                    // cast throws.
                    var Connected_Sensor = (CModuleBase_Sensor)SourcePort.m_cPortInformation.m_ConnectedModule;
                    if (DropTargetPort.CheckIfUsed() && DropTargetPort.CheckIfSensorTypeSupported(Connected_Sensor.GetType()))
                    {
                        // The connect step is handed to ChangeChannel as a callback, so when or
                        // whether it runs is decided there.
                        m_cCanvasEngine.cFbOperation.ChangeChannel(SourcePort, DropTargetPort, Connected_Sensor, () =>
                        {
                            m_cCanvasEngine.m_CRootHandler.ConnnectSensorWithInputPort(Connected_Sensor, DropTargetPort);
                        });
                    }
                    // Returning here keeps an input-to-input drop from reaching the output branch
                    // below.
                    return;
                }
            }
            var DropTargetOutputPort = DragChannel.m_DropChannel as CModuleOutputPort;
            if (DropTargetOutputPort != null)
            {
                var SourcePort = DragChannel.m_DragChannel as CModuleOutputPort;
                if (SourcePort != null)
                {
                    if (DropTargetOutputPort.CheckIfUsed())
                    {
                        if (DropTargetOutputPort.CheckIfExcutorTypeSupported(SourcePort.m_cPortInformation.m_ConnectedModule.GetType()))
                        {
                            // This cast runs only after the type-support check on the same module
                            // has passed.
                            var Connected_Executor = (CModuleBase_Executor)SourcePort.m_cPortInformation.m_ConnectedModule;
                            if (DropTargetOutputPort.CheckIfUsed() && DropTargetOutputPort.CheckIfExcutorTypeSupported(Connected_Executor.GetType()))
                            {
                                m_cCanvasEngine.cFbOperation.ChangeChannel(SourcePort, DropTargetOutputPort, Connected_Executor, () =>
                                {
                                    m_cCanvasEngine.m_CRootHandler.ConnnectExecutorWithOutPort(Connected_Executor, DropTargetOutputPort);
                                });
                            }
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same pairing rules as ExecuteDropChannel without casting the connected module.
        /// For example, an input target with an output source skips the input branch, fails the
        /// output-target cast and returns false.
        /// </summary>
        private Boolean CanExecuteDropChannel(object args)
        {
            var DragChannel = args as CZDragDrop.DropEventArgs;

            var DropTargetPort = DragChannel.m_DropChannel as CModuleInputPort;
            if (DropTargetPort != null)
            {

                var SourcePort = DragChannel.m_DragChannel as CModuleInputPort;
                if (SourcePort != null)
                {
                    if (DropTargetPort.CheckIfUsed() && DropTargetPort.CheckIfSensorTypeSupported(SourcePort.m_cPortInformation.m_ConnectedModule.GetType()))
                    {
                        return true;
                    }
                    return false;
                }
            }
            var DropTargetOutputPort = DragChannel.m_DropChannel as CModuleOutputPort;
            if (DropTargetOutputPort != null)
            {
                var SourcePort = DragChannel.m_DragChannel as CModuleOutputPort;
                if (SourcePort != null)
                {
                    if (DropTargetOutputPort.CheckIfUsed() && DropTargetOutputPort.CheckIfExcutorTypeSupported(SourcePort.m_cPortInformation.m_ConnectedModule.GetType()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Static, so the adorner list is shared by every ModuleViewVM instance, not kept per view.
        /// </summary>
        public static List<CZDragDrop.FrameworkElement> frameworkElements = new List<CZDragDrop.FrameworkElement>();
        /// <param name="uIElement">创建以uIElement为目标的FrameworkElementAdorner</param>
        public void CreateAdorner(UIElement uIElement)
        {
            // Wraps a new adorner for the given element and queues it for ShowAdorner.
            CZDragDrop.FrameworkElement element = new CZDragDrop.FrameworkElement();
            element.adorner = new CZDragDrop.FrameworkElementAdorner(uIElement);
            frameworkElements.Add(element);
        }
        public void ShowAdorner()
        {
            // Updates every queued adorner, including ones already updated by earlier calls during
            // the same drag.
            foreach (var item in frameworkElements)
            {
                if (item.adorner != null)
                {
                    item.adorner.Update();
                }
            }
        }
        public void HideAdorner()
        {
            foreach (var item in frameworkElements)
            {
                if (item.adorner != null)
                {
                    item.adorner.Remove();
                }
            }
            // Clearing after removal means the next drag starts with an empty list.
            frameworkElements.Clear();
        }
    }
}
