using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The pet being made in the editor, kept on the device as a draft (PlayerPrefs) until it is published. Its picture
/// and part holders are the editor's live ones, so what is saved is what the editor shows.
/// </summary>
public class OfflinePet
{
    const string DraftKey = "OfflinePetDraft";

    public string Name;
    public string Desc;
    public bool GenderIsMale;
    public string UnlockedBody;
    public Texture2D Image;
    public Dictionary<string, RectTransform> BodyPart;
    public Dictionary<string, RectTransformSerializable> BodyPart2Save = new Dictionary<string, RectTransformSerializable>();
    public Dictionary<string, Sprite> AllSprite2Render = new Dictionary<string, Sprite>();
    public bool isPublished;
    public DateTime CreationDate;

    public static OfflinePet StartEditPet(string name, bool genderIsMale, string desc, Texture2D image, Dictionary<string, RectTransform> bodyPart)
    {
        var pet = new OfflinePet
        {
            Name = name,
            GenderIsMale = genderIsMale,
            Desc = desc,
            Image = image,
            BodyPart = bodyPart,
            CreationDate = DateTime.Now,
        };
        OfflineSaveMgr.Instance.AllOfflinePet.Add(pet);
        return pet;
    }

    /// <summary>Takes the holders' current layout and writes the draft, picture included.</summary>
    public void Save()
    {
        BodyPart2Save = BodyPart.ToDictionary(kvp => kvp.Key, kvp => new RectTransformSerializable(kvp.Value));
        var draft = new Dictionary<string, object>
        {
            { "name", Name },
            { "description", Desc },
            { "gender", GenderIsMale },
            { "unlockedBody", UnlockedBody },
            { "body", BodyPart2Save },
            { "creationTime", CreationDate },
            { "image", Convert.ToBase64String(Image.EncodeToPNG()) },
        };
        PlayerPrefs.SetString(DraftKey, JsonConvert.SerializeObject(draft));
        PlayerPrefs.Save();
    }

    /// <summary>Drops the draft once the pet is published.</summary>
    public void DeleteSave()
    {
        isPublished = true;
        PlayerPrefs.DeleteKey(DraftKey);
    }
}
