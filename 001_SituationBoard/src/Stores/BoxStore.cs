/*
 * Exposes the box settings collection of its own BoxSettingsStore, plus a BoxesUpdated event that
 * NotifyBoxesUpdated raises so listeners can refresh.
 */
using SituationBoard.Models;
using SituationBoard.ViewModels;
using System.Collections.ObjectModel;

namespace SituationBoard.Stores
{
    public class BoxStore
    {
        private BoxSettingsStore _boxSettingsStore;

        public ObservableCollection<Models.Box> BoxCollection { 
            get
            {
                return _boxSettingsStore.BoxCollection;
            }
        }

        // Delegates to signal when boxes are updated
        public delegate void BoxStoreDelegate();
        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers does nothing.
        /// </summary>
        public event BoxStoreDelegate BoxesUpdated = () => { };

        public BoxStore()
        {
            this._boxSettingsStore = new BoxSettingsStore();
        }

        public void NotifyBoxesUpdated()
        {
            BoxesUpdated?.Invoke();
        }
    }
}
