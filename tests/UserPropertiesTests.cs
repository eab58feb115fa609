using System.IO;
using System.Text;
using Fenlera;
using TorroVel;
using UnityEngine;
using Xunit;

public class UserPropertiesTests : GameTest
{
    /// <summary>User properties with one saved value, loaded and saved as UserProperties does.</summary>
    private class SavedWord : UserPropertiesBase<SavedWord>
    {
        public string word;

        protected override void Load() { word = dataPersistence.Get("word", "none"); }

        public override bool Save() { return dataPersistence.Put("word", word); }

        /// <summary>A new program's first load.</summary>
        public static SavedWord LoadAfterRestart()
        {
            var properties = new SavedWord();
            properties.Load();
            return properties;
        }
    }

    private class Progress
    {
        public int hints;
        public string[] words;
    }

    [Fact]
    public void SavedPropertiesAreReadBackAfterARestart()
    {
        Assert.Equal("none", SavedWord.Instance.word);
        SavedWord.Instance.word = "brain";
        Assert.True(SavedWord.Instance.Save());

        Player.Reset();

        Assert.Equal("brain", SavedWord.LoadAfterRestart().word);
    }

    [Fact]
    public void FilePersistenceReadsBackWhatItWroteAndTheDefaultForAMissingKey()
    {
        string folder = Application.persistentDataPath + "/spitfire/";
        byte[] key = Encryption.StringToByteArray("SHARED_KEY_HEX_PLACEHOLDER");
        Assert.True(new FilePersistence(folder, key).Put("progress", new Progress { hints = 7, words = new[] { "tree", "leaf" } }));

        var persistence = new FilePersistence(folder, key);
        Progress read = persistence.Get<Progress>("progress", null);
        Assert.Equal(7, read.hints);
        Assert.Equal(new[] { "tree", "leaf" }, read.words);
        Assert.DoesNotContain("tree", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(folder, "progress"))));
        Assert.Equal(3, persistence.Get("missing", 3));
        Assert.Null(new FilePersistence(folder, Encryption.StringToByteArray("00ff")).Get<Progress>("progress", null));
    }
}
