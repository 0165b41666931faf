using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System.IO;

public class MusicLibrary
{
    public List<string> searchedMusicNames;
    public List<string> searchedMusicsPaths;
}

namespace FenteRel.CSD
{
    public class MusicPlayerManager : Manager
    {
        public List<string> _curMusicNames;
        public List<string> _curMusicPaths;
     

        public string MusicData
        {
            get
            {
                return ObscuredPrefs.GetString("MusicData", string.Empty);
            }
            set
            {
                ObscuredPrefs.SetString("MusicData", value);
            }
        }

        public AudioSource playerAudioSource;

        Coroutine lastPlayRequastedRoutine;

        public override void Awake()
        {
            base.Awake();
            InitializeMusics();
            playerAudioSource = GetComponent<AudioSource>();
        }

        public void PlayMusic(int musicIndex)
        {
            lastPlayRequastedRoutine = StartCoroutine(LoadAndPlayMusic(("file://" + _curMusicPaths[musicIndex])));
        }


        public void PlayMusic(string path)
        {
            lastPlayRequastedRoutine = StartCoroutine(LoadAndPlayMusic(("file://" + path)));
        }

        void InitializeMusics ()
        {
            var json = MusicData;
            MusicLibrary musicLibary = JsonConvert.DeserializeObject<MusicLibrary>(json);
            if(musicLibary == null)
            {
                AddMusicsFromStorage();
            }
            else
            {
                _curMusicNames = musicLibary.searchedMusicNames;
                _curMusicPaths = musicLibary.searchedMusicsPaths;
            }
        }

        IEnumerator LoadAndPlayMusic(string url)
        {
            WWW www = new WWW(url);
            AudioClip clip = www.GetAudioClip(false);
            
            while (clip.loadState != AudioDataLoadState.Loaded)
            {
                if (clip.loadState == AudioDataLoadState.Failed)
                    yield break;
                yield return www;
            }
            Destroy(playerAudioSource.clip);
            playerAudioSource.clip = clip;
            playerAudioSource.Play();
        }

        void AddMusicsFromStorage()
        {
#if UNITY_EDITOR
            AddFromEditor();
#else
            AddSongsFromAndroidDevice();
#endif
        }

        void AddFromEditor ()
        {
            DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/Main Game/Musics");
            AddMusicFiles(dir);
        }

        void AddSongsFromAndroidDevice ()
        {
            AddInternalStorageMusics();
            AddOtherStoragMusics();
        }

        void AddOtherStoragMusics()
        {
            string extraStoragePath = "/storage";

            DirectoryInfo storageStore = new DirectoryInfo(extraStoragePath);
           
            DirectoryInfo[] STORES = storageStore.GetDirectories();
            foreach (DirectoryInfo storage in STORES)
            {
                try
                {
                    AddMusicFiles(storage);
                }
                catch (System.Exception)
                {
                }
            }
        }

        void AddInternalStorageMusics()
        {
            string extraStoragePath;

            using (AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment"))
            using (AndroidJavaObject externalStorageDir = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            {
                extraStoragePath = externalStorageDir.Call<string>("toString"); //get the sd card path
            }

            DirectoryInfo storageStore = new DirectoryInfo(extraStoragePath);
            AddMusicFiles(storageStore);
        }

        void AddMusicFiles (DirectoryInfo dir)
        {
            FileInfo[] musicFiles = dir.GetFiles("*.mp3");
 
            foreach (FileInfo file in musicFiles)
            {
                if(file.Length > 102400)
                {
                    _curMusicNames.Add(file.Name);
                    _curMusicPaths.Add(file.FullName);
                }
            }

            DirectoryInfo[] subStore = dir.GetDirectories();

            foreach(DirectoryInfo sub in subStore)
            {
                AddMusicFiles(sub);
            }
        }
    }
}
