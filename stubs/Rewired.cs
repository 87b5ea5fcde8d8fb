// Stand-in for the Rewired input plug-in: each player's buttons and axes are set by the host, as a controller would.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public class PlayerHelper
        {
            readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            /// <summary>The same Player for the same id.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!byId.ContainsKey(playerId))
                {
                    byId[playerId] = new Player();
                }
                return byId[playerId];
            }

            internal void Reset()
            {
                byId.Clear();
            }
        }
    }

    public class Player
    {
        readonly Dictionary<string, int> pressFrames = new Dictionary<string, int>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>The host's press: GetButtonDown is true during the next frame.</summary>
        public void Press(string action)
        {
            pressFrames[action] = Time.frameCount + 1;
        }

        /// <summary>The host's stick: GetAxis returns the value until it is set again.</summary>
        public void SetAxis(string action, float value)
        {
            axes[action] = value;
        }

        public bool GetButtonDown(string action)
        {
            return pressFrames.TryGetValue(action, out int frame) && frame == Time.frameCount;
        }

        public float GetAxis(string action)
        {
            return axes.TryGetValue(action, out float value) ? value : 0;
        }
    }
}
