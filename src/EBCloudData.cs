/*
 * Holds a player's unlocked-character flags, best distance and coin count as a plain serializable
 * object, converts it to and from XML text or bytes, and reconciles it with the live game state in
 * GameGlobals. Data goes out through FromCurrentSessionData and then ToByteArray or ToXmlString.
 * It comes back through FromByteArray or FromString, followed by Merge, UpdateFromGame or
 * WriteToLocalData. The unlock array is index-aligned with GameGlobals.Instance.avatars, and each
 * reconciling step only adds unlocks and keeps the larger best distance.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

using Oblebex;
using IXTADOR.Core;
using IXTADOR.Lanrirex;


/// <summary>
/// Game data of a Lanrirex player that may be persisted in Google Cloud Save, in the form of an XML document.
/// </summary>
[Serializable]
public class EBCloudData
{
	/// <summary>
	/// Entry i is true when avatar i in GameGlobals.Instance.avatars is unlocked; the array length
	/// may differ from the current avatar count.
	/// </summary>
	public bool[] UnlockedCharacters;
	public float BestDistance;
	public int Coins;

    /// <summary>
    /// XmlSerializer needs a parameterless constructor; it leaves UnlockedCharacters null until
    /// deserialization fills it.
    /// </summary>
    public EBCloudData() 
    : this (null, 0, 0) { }

	public EBCloudData(bool[] unlockedCharacters, float bestDistance, int coins)
	{
		this.UnlockedCharacters = unlockedCharacters;
		this.BestDistance = bestDistance;
		this.Coins = coins;
	}

    #region BINARY SERIALIZATION

    private static XmlReaderSettings CreateReaderSettings()
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver, the reader does not fetch external resources such as DTDs or entities
        // referenced by the XML.
        settings.XmlResolver = null;
        return settings;
    }

    public static EBCloudData FromString(string data)
    {
        // Null or empty input yields null, as does malformed XML (XmlException) or XML that does
        // not map onto this type (InvalidOperationException from Deserialize).
        if (data == null || data.Equals(string.Empty)) { return null; }

        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(EBCloudData));
            return (EBCloudData)serializer.Deserialize(XmlReader.Create(new StringReader(data), CreateReaderSettings()));
        }
        catch (System.Xml.XmlException e)
        {
            return null;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    public static EBCloudData FromByteArray(byte[] arr)
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(EBCloudData));
            // Same as FromString, but the reader detects the text encoding from the bytes, so
            // output from ToByteArray reads back directly.
            return (EBCloudData)serializer.Deserialize(XmlReader.Create(new MemoryStream(arr), CreateReaderSettings()));
        }
        catch (System.Xml.XmlException e)
        {
            return null;
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    public static EBCloudData FromCurrentSessionData()
    {
        AvatarConfig[] avatars = GameGlobals.Instance.avatars;
        bool[] unlockedChars = new bool[avatars.Length];
        for (int i = 0; i < unlockedChars.Length; i++) {
            unlockedChars[i] = !avatars[i].locked;
        }

        return new EBCloudData(unlockedChars, GameGlobals.Instance.bestDistance, GameGlobals.Instance.coins);
    }

    /// <summary>
    /// ORs the unlock flags over the shorter of the two arrays and keeps the larger best distance;
    /// Coins is left as it is. Example: [true,false,false] merged with [false,true] gives
    /// [true,true,false].
    /// </summary>
    public void Merge(EBCloudData other)
    {
        for (int i = 0; i < this.UnlockedCharacters.Length && i < other.UnlockedCharacters.Length; i++)
        {
            this.UnlockedCharacters[i] |= other.UnlockedCharacters[i];
        }
        this.BestDistance = Mathf.Max(this.BestDistance, other.BestDistance);
    }

	public byte[] ToByteArray()
	{
		XmlSerializer serializer = new XmlSerializer(this.GetType());
        MemoryStream stream = new MemoryStream();
		serializer.Serialize(stream, this);
		return stream.ToArray();
	}

    public string ToXmlString() {
        XmlSerializer serializer = new XmlSerializer(this.GetType());
        StringWriter writer = new StringWriter();
        serializer.Serialize(writer, this);
        // StringWriter reports UTF-16, so the XML declaration names utf-16; FromString reads it
        // back through a StringReader.
        return writer.ToString();
    }

    #endregion BINARY SERIALIZATION

    #region CHANGING GLOBAL GAME DATA

    /// <summary>
    /// Counts the true flags, e.g. [true,false,true] gives "Unlocked Characters: 2".
    /// </summary>
    public string GetDescription()
    {
        int unlockCount = 0;
        foreach (bool b in this.UnlockedCharacters)
        {
            if (b) { unlockCount++; }
        }
        return "Unlocked Characters: " + unlockCount;
    }

    /// <summary>
    /// Updates the accumulating fields.
    /// </summary>
    public void UpdateFromGame(bool[] unlockedCharacters, float bestDistance, int coins)
    {
        for (int i = 0; i < this.UnlockedCharacters.Length && i < unlockedCharacters.Length; i++)
        {
            // Unlocks are combined as in Merge, but Coins below is overwritten rather than
            // combined.
            this.UnlockedCharacters[i] |= unlockedCharacters[i];
        }
        this.BestDistance = Mathf.Max(this.BestDistance, bestDistance);
        this.Coins = coins;
    }

    public void WriteToLocalData()
    {
        AvatarConfig[] currentAvatars = GameGlobals.Instance.avatars;
        for (int i = 0; i < this.UnlockedCharacters.Length; i++)
        {
            if (i < currentAvatars.Length)
            {
                AvatarConfig c = currentAvatars[i];
                // Only locked avatars flagged as unlocked are changed, so loading never relocks an
                // avatar.
                if (c.locked && this.UnlockedCharacters[i])
                {
                    c.Unlock();
                }
            }
            else
            {
                //Allow this case to print a save file that has more characters than this version of the game. Unlocked characters
                // in the save file will be ignored, locked characters can be printed and viewable for debugging purposes.
            }
        }

        //Do not decrease the best distance
        if (this.BestDistance > GameGlobals.Instance.bestDistance) 
        { GameGlobals.Instance.bestDistance = this.BestDistance; }

        //Coins are not saved because they can be changed across any devices.
    }

    #endregion CHANGING GLOBAL GAME DATA

    public override string ToString()
    {
        string str = string.Empty;
        str += "EBCloudData:\n";
        str += "UnlockedCharacters: " + GeneralUtil.ToPrettyString(this.UnlockedCharacters) + "\n";
        str += "BestDistance: " + this.BestDistance + "\n";
        return str;
    }
}
