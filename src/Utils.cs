/*
 * Shared enums for game state, panels, power-ups and blocker kinds, with the game's colours and
 * preference keys.
 */
using UnityEngine;

public class Utils
{
    public enum GameState
    {
        ReadyToPlay,
        Playing,
        ContinuePending,
        GameOver
    }

    public enum PanelType
    {
        GamePlayPanel,
        SettingsPanel,
        InstructionsPanel,
        ContinueGamePanel
    }

    public enum PowerUpType
    {
        Shield,
        ShieldDestroyed,
        KillAll
    }

    public enum BlockerType
    {
        Destroyable,
        NonDestroyable
    }

    public class BGColors
    {
        private static readonly Color[] backgroundColors =
        {
            new Color(0.25f, 0.1f, 0.3f),
            new Color(0.1f, 0.25f, 0.3f),
            new Color(0.3f, 0.15f, 0.1f),
            new Color(0.1f, 0.3f, 0.15f)
        };

        // White for damage 1, then one colour for each higher level.
        private static readonly Color[] shotColors =
        {
            Color.white,
            new Color(1f, 1f, 0f),
            new Color(1f, 0.5f, 0f),
            new Color(1f, 0f, 0f),
            new Color(1f, 0f, 1f)
        };

        public static Color GetBaseColor()
        {
            return new Color(0.1f, 0.1f, 0.15f);
        }

        public static Color GetRandomBackgroundColor()
        {
            // The int Range excludes its maximum, so each of the four colours can be picked and
            // the index stays in range.
            return backgroundColors[Random.Range(0, backgroundColors.Length)];
        }

        public static Color GetShotColor(int damage)
        {
            // Damage above the table's length is capped: 1 gives white, 3 orange and 7 magenta;
            // damage must be at least 1, since 0 indexes -1 and throws.
            return shotColors[Mathf.Min(damage, shotColors.Length) - 1];
        }
    }

    public class StaticStrings
    {
        /// <summary>
        /// The PlayerPrefs keys for the best score and the sound and music flags.
        /// </summary>
        public const string Key_BestScore = "BestScore";
        public const string Key_Sounds = "Sounds";
        public const string Key_Music = "Music";
    }
}
