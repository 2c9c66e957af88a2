using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using NLog;

namespace WpfGameLib
{
    /// <summary>
    /// One loaded SoundPlayer per access name.
    /// </summary>
    public class SoundManagerList
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private Dictionary<string, SoundPlayer> mPlayers = new Dictionary<string, SoundPlayer>();

        /// <summary>
        /// Loads a player for each pair, its file taken relative to the program's folder. A
        /// missing file adds a line naming it to aErrors and gets no player. False when any
        /// line was added.
        /// </summary>
        public bool AddSoundPlayerList(List<SoundPair> aPairs, out List<string> aErrors)
        {
            aErrors = new List<string>();
            foreach (SoundPair pair in aPairs)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pair.FileName);
                if (!File.Exists(path))
                {
                    aErrors.Add("Sound '" + pair.AccessName + "': file not found: " + path);
                    continue;
                }
                SoundPlayer player = new SoundPlayer(path);
                player.Load();
                mPlayers[pair.AccessName] = player;
            }
            return aErrors.Count == 0;
        }

        /// <summary>
        /// Plays the sound from its start. An unknown name is logged and plays nothing.
        /// </summary>
        public void StartSound(string aAccessName)
        {
            SoundPlayer player;
            if (!mPlayers.TryGetValue(aAccessName, out player))
            {
                logger.Error("StartSound: no sound named '" + aAccessName + "'");
                return;
            }
            player.Play();
        }

        public void StopAllSounds()
        {
            foreach (SoundPlayer player in mPlayers.Values)
            {
                player.Stop();
            }
        }
    }
}
