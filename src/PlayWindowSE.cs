/*
 * Plays the window-show or window-hide sound effect when a Show or Hidden event arrives. Other
 * events, or a missing Sound instance, do nothing.
 */
using UnityEngine;

/// <summary>
/// ウィンドウを出し入れする時のSE
/// </summary>
[AddComponentMenu("Game/Event/Window SE")]
public class PlayWindowSE : PlayEventBase
{
    protected override void OnEvent(eEvent id)
    {
        // サウンドが取れない時はいらない
        if (Sound.Instance == null) return;

        switch (id)
        {
            case eEvent.Show:
                Sound.Instance.playSE(Sound.eSE.Show_Window);
                break;

            case eEvent.Hidden:
                Sound.Instance.playSE(Sound.eSE.Hidden_Window);
                break;
        }
    }
}
