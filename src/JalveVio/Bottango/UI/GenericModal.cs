using JalveVio.Core.Events;
using UnityEngine;

namespace JalveVio.Bottango.UI
{
    /// <summary>
    /// Shows the prompt of each UIEvent_ShowGenericModal and runs its onConfirm when confirmed.
    /// </summary>
    public class GenericModal : MonoBehaviour
    {
        public GenericModalData shownModal;

        void Awake()
        {
            EventsManager.Instance.AddListener(uiEvent =>
            {
                if (uiEvent is UIEvent_ShowGenericModal showModal)
                {
                    shownModal = showModal.modalData;
                }
            });
        }

        public void Confirm()
        {
            GenericModalData confirmed = shownModal;
            shownModal = null;
            confirmed?.onConfirm();
        }
    }
}
