namespace ELDETEC
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The store's notice and loading dialog. The GameObject holding this stays active; the dialog
    /// is its child, hidden in Awake:
    ///   Dialog              shown while a dialog is entered
    ///     Message           Text with the message
    ///     CloseButton       shown in the notice dialog; its click calls OnClickClose
    ///     Loading           the loading mark, shown in the loading dialog
    /// </summary>
    public class CommonDialogManager : SingletonMonoBehaviour<CommonDialogManager>
    {
        protected GameObject dialog;
        protected Text message;
        protected GameObject closeButton;
        protected GameObject loading;
        protected Action closeAction;

        protected override void Awake()
        {
            base.Awake();
            dialog = transform.Find("Dialog").gameObject;
            message = dialog.transform.Find("Message").GetComponent<Text>();
            closeButton = dialog.transform.Find("CloseButton").gameObject;
            loading = dialog.transform.Find("Loading").gameObject;
            dialog.SetActive(false);
        }

        /// <summary>
        /// Sets the message and the action run when the close button is clicked (may be null).
        /// Shown by EnterNotationDialog or EnterLoadingDialog.
        /// </summary>
        public void SetDialog(string text, Action callback)
        {
            message.text = text;
            closeAction = callback;
        }

        /// <summary>
        /// true shows the message with the close button; false hides the dialog.
        /// </summary>
        public void EnterNotationDialog(bool enter)
        {
            enterDialog(enter, false);
        }

        /// <summary>
        /// true shows the message with the loading mark and no close button, so it stays until
        /// ExitDialog; false hides the dialog.
        /// </summary>
        public void EnterLoadingDialog(bool enter)
        {
            enterDialog(enter, true);
        }

        public void ExitDialog()
        {
            dialog.SetActive(false);
        }

        /// <summary>
        /// The close button's click: hides the dialog, then runs the action given to SetDialog once.
        /// </summary>
        public void OnClickClose()
        {
            ExitDialog();
            var action = closeAction;
            closeAction = null;
            if (action != null)
            {
                action();
            }
        }

        private void enterDialog(bool enter, bool isLoading)
        {
            if (!enter)
            {
                ExitDialog();
                return;
            }
            closeButton.SetActive(!isLoading);
            loading.SetActive(isLoading);
            dialog.SetActive(true);
        }
    }
}
