/*
 * Describes one positioned container on a layout surface: the output view models it holds, its
 * item type, and its position, which is read from a layout object. Left and Top read and write
 * through LayoutObject; while LayoutObject is null they return 0 and ignore writes. SelectPanel
 * picks the items panel: a free-positioning Canvas for lighthead items and a horizontal WrapPanel
 * otherwise.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.Interfaces;

namespace Alrano.Cantrol.ViewModel
{
    public class OutputCollectionContainerViewModel : ViewModelBase
    {
        

        #region LayoutObject

        /// <summary>
        /// Gets and sets the LayoutObject property
        /// </summary>
        public ILayout LayoutObject { get; set; }
        #endregion LayoutObject

        #region OutputCollection
        ObservableCollection<IOutputViewModel> _outputCollection;
        /// <summary>
        /// Gets and sets the OutputCollection property
        /// </summary>
        public ObservableCollection<IOutputViewModel> OutputCollection
        {
            get { return _outputCollection; }
            set
            {
                if( _outputCollection == null)
                {
                    _outputCollection = new ObservableCollection<IOutputViewModel>();
                }
                _outputCollection = value;
 
            }
        }
        #endregion OutputCollection

        #region Left

        /// <summary>
        /// Gets and sets the Left property
        /// </summary>
        public int Left
        {
            get
            {
                // With no layout object the container reports a position of 0,0.
                if (LayoutObject == null)
                {
                    return 0;
                }
                else
                {
                    return LayoutObject.Left;
                }
            }
            set
            {
                // When LayoutObject is null the write is dropped and no notification is raised.
                // Setting LayoutObject itself raises no notification either, so bound Left and Top
                // are not read again when it changes.
                if (LayoutObject != null)
                {
                    if (value == LayoutObject.Left) return;
                    LayoutObject.Left = value;
                    OnPropertyChanged("Left");
                }
            }
        }
        #endregion Left

        #region Top

        /// <summary>
        /// Gets and sets the Top property
        /// </summary>
        public int Top
        {
            get
            {
                if (LayoutObject == null)
                {
                    return 0;
                }
                else
                {
                    return LayoutObject.Top;
                }
            }
            set
            {
                if (LayoutObject != null)
                {
                    if (value == LayoutObject.Top) return;
                    LayoutObject.Top = value;
                    OnPropertyChanged("Top");
                }
            }
        }
        #endregion Top



        #region ContainerType

        PositionedItemType _containerType;
        /// <summary>
        /// Gets and sets the ContainerType property
        /// </summary>
        public PositionedItemType ContainerType
        {
            get { return _containerType; }
            set
            {
                // Enum equality; assigning the current type raises no notification.
                if (_containerType == value) return;
                _containerType = value;
                OnPropertyChanged("ContainerType");
            }
        }
        #endregion ContainerType

        /// <summary>
        /// Every value is supplied after construction through the settable properties.
        /// </summary>
        public OutputCollectionContainerViewModel()
        {}

        /// <summary>
        /// Only a LightheadViewModel item with a FrameworkElement container gets a Canvas, with
        /// IsItemsHost set so that it hosts the generated items. A null item or any other container
        /// falls through to the WrapPanel. Each call returns a new panel instance.
        /// </summary>
        public Panel SelectPanel(object item, DependencyObject container)
        {
            if (container is FrameworkElement && item != null)
            {
                if (item is LightheadViewModel)
                {
                    return new Canvas()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        IsItemsHost = true

                    };
                }
            }
            return new WrapPanel()
            {
                Orientation = Orientation.Horizontal
            };
        }
    }
}
