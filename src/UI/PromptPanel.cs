/*
 * Full-screen prompt that shows connection progress and errors. Setting State redraws the panel
 * through Refresh, and the helper methods store a message in PromptText before setting State so
 * Refresh can read it. Game state changes move the panel into Connecting and hide the load screen
 * once the client is ready. ClosePrompt chooses what the button does from the current state:
 * cancel the connection, quit the game, or just hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PromptPanel : Singleton<PromptPanel>
    {
        public Color ErrorTextColor;
        public Text MessageText;
        public Color NormalTextColor;
        public Button PanelButton;
        /// <summary>
        /// Message shown by the Info, ModsFailedToLoad, Kicked and EACError states; the other
        /// states use fixed translated text.
        /// </summary>
        private string PromptText;
        /// <summary>
        /// Load screen shown while connecting or after an EAC error and hidden in every other
        /// state.
        /// </summary>
        public GameObject LoadScreenContainer;
        private PromptState _state;

        /// <summary>
        /// Every assignment calls Refresh, even when the state is unchanged.
        /// </summary>
        public PromptState State
        {
            get { return _state; }
            set
            {
                _state = value;
                Refresh();
            }
        }

        private void Start()
        {
            // Starts hidden; the Refresh below redraws the same hidden state.
            State = PromptState.Hidden;
            GameManager.Instance.OnGameStateChange += OnStateChange;
            Refresh();
        }

        private void OnStateChange(EGameState oldState, EGameState newState)
        {
            // Both Connecting and EACInit show the connecting screen.
            if (newState == EGameState.Connecting)
            {
                State = PromptState.Connecting;
            }

            if (newState == EGameState.EACInit)
            {
                State = PromptState.Connecting;
            }
            else if (newState == EGameState.ClientReady)
            {
                // Only the load screen is hidden here; State stays as it was.
                LoadScreenContainer.SetActive(false);
            }
        }

        public void ClosePrompt()
        {
            // Cancelling a connection disconnects, then falls through to hide the panel.
            if (State == PromptState.Connecting)
            {
                GameManager.Instance.Disconnect();
            }

            // The button in the EAC error state quits the application and leaves the state
            // unchanged.
            if (State == PromptState.EACError)
            {
                Application.Quit();
                return;
            }

            State = PromptState.Hidden;
        }

        private CanvasGroup _canvasGroup;
        private bool _isInit;
        private Text _panelButtonText;

        /// <summary>
        /// Refresh can run before Start through any helper or the State setter, so components are
        /// looked up on first use and only once.
        /// </summary>
        private void Init()
        {
            if (_isInit)
            {
                return;
            }

            _panelButtonText = PanelButton.GetComponentInChildren<Text>();
            // Searches this object first, then its children.
            _canvasGroup = GetComponentInChildren<CanvasGroup>();
            _isInit               = true;
        }

        private void Refresh()
        {
            Init();
            switch (State)
            {
                // Info and failed mods share one layout: the stored message in the normal colour
                // with an OK button.
                case PromptState.ModsFailedToLoad:
                case PromptState.Info:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = NormalTextColor;
                    MessageText.text     = PromptText;
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                case PromptState.Connecting:
                {
                    // Connecting keeps the message panel transparent while the load screen fills
                    // the view, with the button labelled Cancel to match ClosePrompt's disconnect.
                    _canvasGroup.alpha  = 0;
                    MessageText.color    = NormalTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/Connecting").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/Cancel").ToUpper();

                    LoadScreenContainer.SetActive(true);
                    break;
                }
                case PromptState.ConnectionFailed:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = ErrorTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/PromptPanel/Connection failed!").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                case PromptState.ServerFull:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = NormalTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/PromptPanel/Server Full").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                case PromptState.ConnectionLost:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = ErrorTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/PromptPanel/Lost Connection").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                case PromptState.Kicked:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = ErrorTextColor;
                    // Puts the reason on a second line under the translated heading and
                    // upper-cases the whole text.
                    MessageText.text     = string.Format("{0}\n{1}", LocalizationUtilities.TryTranslation("UI/PromptPanel/Kicked from Server"), PromptText).ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                // The button is labelled Quit to match ClosePrompt, and the load screen stays up
                // behind the error.
                case PromptState.EACError:
                    _canvasGroup.alpha = 1;
                    MessageText.color = ErrorTextColor;
                    MessageText.text = ("EAC ERROR: " + PromptText).ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/QUIT").ToUpper();
                    LoadScreenContainer.SetActive(true);
                    break;
                case PromptState.ServerVersionNonmatchedNewer:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = ErrorTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/PromptPanel/Couldn't Connect Version").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }
                case PromptState.ServerVersionNonmatchedOlder:
                {
                    _canvasGroup.alpha  = 1;
                    MessageText.color    = ErrorTextColor;
                    MessageText.text     = LocalizationUtilities.TryTranslation("UI/PromptPanel/Couldn't Connect Version Older").ToUpper();
                    PanelButton.gameObject.SetActive(true);
                    _panelButtonText.text = LocalizationUtilities.TryTranslation("UI/OK").ToUpper();
                    LoadScreenContainer.SetActive(false);
                    break;
                }

                // Hidden is the only state that lands here; it hides the panel, button and load
                // screen and leaves the message text as it was.
                default:
                {
                    _canvasGroup.alpha = 0;
                    PanelButton.gameObject.SetActive(false);
                    LoadScreenContainer.SetActive(false);
                    break;
                }
            }            
        }

        public void KickedFromServer(string reason)
        {
            // The message is stored before State changes, because the setter redraws at once and
            // reads PromptText.
            PromptText = reason;
            State = PromptState.Kicked;
        }

        public void ServerVersionNewer(string yourVersion)
        {
            PromptText = yourVersion;
            State      = PromptState.ServerVersionNonmatchedNewer;
        }

        public void ServerVersionOlder(string yourVersion)
        {
            PromptText = yourVersion;
            State      = PromptState.ServerVersionNonmatchedOlder;
        }

        public void EACError(string error)
        {
            PromptText = error;
            State = PromptState.EACError;
        }

        public void ModsFailed()
        {
            // Fixed English text, not a translation key.
            PromptText = "Mods failed to download, please try again!";
            State = PromptState.ModsFailedToLoad;
        }

        /// <summary>
        /// Panel states; in Refresh each one sets the text, colour, button label and load-screen
        /// visibility.
        /// </summary>
        public enum PromptState
        {
            Hidden,
            Connecting,
            ConnectionFailed,
            ConnectionLost,
            Kicked,
            ServerFull,
            ServerVersionNonmatchedNewer,
            ServerVersionNonmatchedOlder,
            EACError,
            Info,
            ModsFailedToLoad
        }

        /// <summary>
        /// Shows any message with an OK button.
        /// </summary>
        internal void Info(string p)
        {
            PromptText = p;
            State = PromptState.Info;
        }
    }
}
