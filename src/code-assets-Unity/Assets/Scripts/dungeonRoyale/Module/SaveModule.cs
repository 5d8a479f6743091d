/*
 * read and write go to the Steam storage taken from MyApp on each call. readLocal and writeLocal
 * use PlayerPrefs, storing bool as 1 or 0, int and float as they are, and anything else as a
 * string; null deletes the key.
 */
using UnityEngine;

//設定存檔模組: read/write 存於 steam 雲端 (SteamStorage), readLocal/writeLocal 存於本機 (PlayerPrefs)
public class SaveModule {
    SteamStorage storage {
        get { return MyApp.instance.steam.storage; }
    }

    public T read<T>(string key, T defaultValue = default(T)) {
        return storage.read<T>(key, defaultValue);
    }

    public void write(string key, object value) {
        storage.write(key, value);
    }

    public T readLocal<T>(string key, T defaultValue) {
        if(!PlayerPrefs.HasKey(key))
            return defaultValue;
        object result;
        if(typeof(T) == typeof(bool))
            result = PlayerPrefs.GetInt(key) == 1;
        else if(typeof(T) == typeof(int))
            result = PlayerPrefs.GetInt(key);
        else if(typeof(T) == typeof(float))
            result = PlayerPrefs.GetFloat(key);
        else
            result = PlayerPrefs.GetString(key, null);
        // For a T other than bool, int or float the stored string is cast, so only string works
        // there; writeLocal likewise casts other values to string.
        return (T)result;
    }

    public void writeLocal(string key, object value) {
        if(value is bool)
            PlayerPrefs.SetInt(key, (bool)value ? 1 : 0);
        else if(value is int)
            PlayerPrefs.SetInt(key, (int)value);
        else if(value is float)
            PlayerPrefs.SetFloat(key, (float)value);
        else if(value == null)
            PlayerPrefs.DeleteKey(key);
        else
            PlayerPrefs.SetString(key, (string)value);
    }
}
