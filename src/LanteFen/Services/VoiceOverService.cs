/*
 * Loads a table of key=count voice-over line counts from a text file, adds built-in defaults for
 * keys the file lacks, and writes the merged table back. It then plays a randomly numbered line
 * for a key on request. Init must run before Play, which reads the table. Only one voice-over
 * plays at a time: _currentFileName holds the playing clip's name, and the completion callback
 * clears it and unloads the clip.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LanteFen.Models.DB;

namespace LanteFen.Services
{
    public class VoiceOverService : IVoiceOverService
    {
        private Random _random;
        private Dictionary<string, int> voiceOverDict;
        private string filePath;
        private StreamReader reader;
        private string _currentFileName = string.Empty;

        public VoiceOverService()
        {
        }
        public void Init(string filePath)
        {
            _random = new Random();
            this.filePath = filePath;
            // The reader field stays assigned after the using block ends, so the file is read only
            // on the first Init call.
            if (reader == null) {
                try
                {
                    this.voiceOverDict = new Dictionary<string, int>();
                    if (File.Exists(filePath))
                    {
                        using (reader = new StreamReader(new FileStream(filePath, FileMode.Open)))
                        {
                            string str;
                            while ((str = reader.ReadLine()) != null)
                            {
                                // Each line is key=count. A line whose count does not parse as an
                                // integer is skipped, and a repeated key makes Add throw, which
                                // reaches the catch and propagates out.
                                string[] arr = str.Split('=');
                                int count = 1;
                                if(int.TryParse(arr[1], out count))
                                {
                                    this.voiceOverDict.Add(arr[0], count);
                                }
                            }
                            reader.Close();
                        }
                    }

                    var predefineDict = new Dictionary<string, int>(){
						{ "returngame", 3 },
						{ "levelup", 3 },
						{ "makeiap", 2 },
						{ "ediblecraft", 6 },
						{ "edibleitem", 4 },
						{ "nonediblecraft", 3 },
						{ "nonedibleitem", 2 },
						{ "finishbuild", 3 },
						{ "finishupgrade", 3 },
						{ "upgradepier", 2 },
						{ "unlockland", 3 },
						{ "market", 1 },
						{ "giftshop", 1 },
						{ "workshop", 1 },
						{ "spa", 1 },
						{ "ukelimashut", 1 },
						{ "gainquestitem_chef_hat", 1 },
						{ "gainquestitem_donny_dipps_autograph", 1 },
						{ "gainquestitem_fish_net", 1 },
						{ "gainquestitem_fossils", 1 },
						{ "gainquestitem_issue_of_glammar", 1 },
						{ "gainquestitem_jewelry_set", 1 },
						{ "gainquestitem_magic_spice", 1 },
						{ "gainquestitem_shiny_gem_rock", 1 }
					};

                    // Values from the file win over these defaults. For example, a file line
                    // levelup=5 keeps 5, while a key absent from the file, such as spa, is added
                    // with 1.
                    foreach (var pre in predefineDict)
                    {
                        if(!this.voiceOverDict.ContainsKey(pre.Key))
                        {
                            this.voiceOverDict.Add(pre.Key, pre.Value);
                        }
                    }

                    //Write to file
                    using (StreamWriter wrter = new StreamWriter(new FileStream(filePath, FileMode.Create)))
                    {
                        // FileMode.Create replaces the file with the merged table, so later runs
                        // read the defaults from disk as well.
                        wrter.AutoFlush = true;
                        foreach (var val in this.voiceOverDict)
                        {
                            wrter.WriteLine(val.Key + "=" + val.Value);
                        }
                        wrter.Close();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        public void Play(string key)
        {
            if (!FeatureSwitch.CurrentSettings.EnableVoiceOver)
            {
                return;
            }
            if (AudioController.GetCategoryVolume("vo") == 0f)
            {
                return;
            }
            // A non-empty _currentFileName means a clip is still playing, so this call is dropped
            // rather than queued. Unknown keys are also ignored.
            if (this.voiceOverDict.ContainsKey(key) && this._currentFileName == string.Empty)
            {
                int count = this.voiceOverDict[key];
                // Random.Next excludes its upper bound, so the line number runs from 1 to count.
                // For levelup with count 3, the name is vo_levelup_line_1, _2 or _3.
                this._currentFileName = "vo_" + key + "_line_" + this._random.Next(1, count + 1);
                var clip = UnityEngine.Resources.Load("Sounds/" + this._currentFileName) as UnityEngine.AudioClip;
                AudioController.AddToCategory(LanteFen.Services.AudioController.GetCategory("vo"), clip, this._currentFileName);
                AudioObject obj = AudioController.Play(this._currentFileName);
                // Chains UnloadAudioObject onto the completion delegate so the clip is released
                // once it has played through.
                obj.completelyPlayedDelegate = (AudioObject.AudioEventDelegate)Delegate.Combine(obj.completelyPlayedDelegate, new AudioObject.AudioEventDelegate(this.UnloadAudioObject));
            }
        }

        private void UnloadAudioObject(AudioObject audioObject)
        {
            // Delegate.Remove matches by target and method, so a fresh delegate for the same
            // method detaches the one added in Play.
            audioObject.completelyPlayedDelegate = (AudioObject.AudioEventDelegate)Delegate.Remove(audioObject.completelyPlayedDelegate, new AudioObject.AudioEventDelegate(this.UnloadAudioObject));
            AudioController.RemoveAudioItem(this._currentFileName);
            audioObject.audioItem.UnloadAudioClip();
            audioObject.DestroyAudioObject();
            // Clearing the name lets the next Play call start a new line.
            this._currentFileName = string.Empty;
        }
    }
}
