/*
 * An emote picker window. A button reports an emote index, listeners receive it as an EEmoteType,
 * and then the window closes.
 */
namespace Emotes
{
    using UnityEngine.Events;

    public class EmoteBrowserWindow : SimpleWindow<EmoteBrowserWindow>
    {
        public UnityEvent<EEmoteType> OnEmoteButtonPressed = new UnityEvent<EEmoteType>();

        public override string WindowName
        {
            get { return "EmoteBrowserWindow"; }
        }

        /// <summary>
        /// The integer is cast without a check, so 2 gives HandsUp.
        /// </summary>
        public void EmoteButtonPressed(int emote)
        {
            OnEmoteButtonPressed.Invoke((EEmoteType)emote);
            Close();
        }

        protected override void OnClose()
        {
            // Listeners must subscribe again each time the window is opened.
            OnEmoteButtonPressed.RemoveAllListeners();
        }
    }
}
