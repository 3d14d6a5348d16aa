/*
 * Bindable print request settings: copies, model, device, context, entity id, an ordering string
 * and a sort direction, each backed by a private field and set through Prism's SetProperty so
 * bound views see changes. The constructor defaults to one copy, an empty model id, a null device
 * id and ascending sort. ContextId, EntityId and OrderBy keep their type defaults, null, 0 and
 * null.
 */
using Prism.Mvvm;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Extra
{

    public class PrintParams : BindableBase
    {
        #region Fields(7) - private

        private int _copies;
        private string _modelId;
        private string _deviceId;
        private string _contextId;
        /// <summary>
        /// Backs the EntityId property; the field and property names differ.
        /// </summary>
        private int _entityIdx;
        private string _orderBy;
        private Constants.Sorted _typeSort;

        #endregion Fields

        #region Constructors(1) - public

        /// <summary>
        /// Assigns through the properties, so each default passes through SetProperty; DeviceId =
        /// null matches the field's existing null and raises no notification.
        /// </summary>
        public PrintParams()
        {
            DeviceId = null;
            Copies = 1;
            ModelId = string.Empty;
            TypeSort = Constants.Sorted.ASC;
        }

        #endregion Constructors

        #region Properties(7) - public

        /// <summary>
        /// Not range-checked here; zero or negative counts are stored as given.
        /// </summary>
        public int Copies
        {
            get { return _copies; }
            set { SetProperty(ref _copies, value); }
        }

        /// <summary>
        /// Model Id, for a specific document
        /// </summary>
        public string ModelId
        {
            get { return _modelId; }
            set { SetProperty(ref _modelId, value); }
        }

        /// <summary>
        /// Device Id, on which document will be printed
        /// </summary>
        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        /// <summary>
        /// Context Id, used to determine template model
        /// </summary>
        public string ContextId
        {
            get { return _contextId; }
            set { SetProperty(ref _contextId, value); }
        }

        /// <summary>
        /// Entity id, for  single-print
        /// </summary>
        public int EntityId
        {
            get { return _entityIdx; }
            set { SetProperty(ref _entityIdx, value); }
        }

        /// <summary>
        /// Order by string like: Dt_Doc,Id_Doc
        /// </summary>
        public string OrderBy
        {
            get { return _orderBy; }
            set { SetProperty(ref _orderBy, value); }
        }

        public Constants.Sorted TypeSort
        {
            get { return _typeSort; }
            set { SetProperty(ref _typeSort, value); }
        }

        #endregion Properties
    }

}
