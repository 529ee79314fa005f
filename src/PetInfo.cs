/*
 * Holds one published pet's data as stored under publishedPet/{id} in the Firebase Realtime
 * Database, plus render state that only the client keeps, and runs the database and storage calls
 * that change it. The JSON-mapped fields round-trip through Newtonsoft. The pet's image texture is
 * kept in DBPetMgr.Instance.PetImageTexture, keyed by PetId, and is cut into named sprites using
 * rectangles read from the "sprite" resource. PublicPet claims a new id, caches the texture and
 * builds the sprites, then writes the info, the timestamps and the image in parallel. Like, unlike
 * and rename change local fields first, then match them to the server result or put them back on
 * failure.
 */
using Firebase.Database;
using Firebase.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using Firebase;
public class PetInfo
{
    /// <summary>
    /// Serialized
    /// </summary>
    [JsonProperty(PropertyName = "name")]
    public string Name;
    [JsonProperty(PropertyName = "gender")]
    public bool GenderIsMale;
    [JsonProperty(PropertyName = "petId")]
    public int PetId;
    [JsonProperty(PropertyName = "creationTime")]
    public long CreationTimestamp;
    /// <summary>
    /// Stays -1 until it is set from JSON, by PublicPet (0) or by a like-count read. LikePet and
    /// UnLikePet add or subtract 1 locally before the server answers.
    /// </summary>
    [JsonProperty(PropertyName = "likeCount")]
    public int TotalLikeCount = -1;
    [JsonProperty(PropertyName = "description")]
    public string Description;
    [JsonProperty(PropertyName = "creator")]
    public string Creator;
    [JsonProperty(PropertyName = "currentOwner")]
    public string CurrentOwner;
    [JsonProperty(PropertyName = "deleted")]
    public bool IsDeleted;
    /// <summary>
    /// Holds the JSON text of BodyPart2Save, which PublicPet fills through JsonConvert.
    /// BodyPart2Save itself is ignored by JSON, so a reader gets the body layout only through this
    /// string.
    /// </summary>
    [JsonProperty(PropertyName = "body")]
    public string BodayPartShapeAsString;
    [JsonProperty(PropertyName = "unlockedBody")]
    public string UnlockedBodyAsString;
    [JsonProperty(PropertyName = "wearingClothes")]
    public string WearingClothesAsString;
    [JsonProperty(PropertyName = "tradeList")]
    public Dictionary<string, string> AllSubTradekey;
    /// <summary>
    /// Not serialize
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, RectTransformSerializable> BodyPart2Save;

    /// <summary>
    /// Named sprites cut from Texture2Draw, with keys taken from SpriteList.AllRect. DefaultImage
    /// and PreviewImage read the "default" and "stillpreview" entries.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, Sprite> Sprite2Render = new Dictionary<string, Sprite>();
    [JsonIgnore]
    public bool IsLiked = false;
    /// <summary>
    /// True while a like or unlike transaction is in flight. LikePet and UnLikePet return at once
    /// while it is set, so one instance runs only one of them at a time.
    /// </summary>
    [JsonIgnore]
    public bool 		Loading = false;
    [JsonIgnore]
    public int CommentCount = -1;

    /// <summary>
    /// DateTime.MaxValue marks that PublishDate has not yet been computed.
    /// </summary>
    private DateTime _publishDate = DateTime.MaxValue;
    //***************************
    // UI Render
    //***************************
    /// <summary>
    /// Get the texture, or a black one if it is not loaded.
    /// </summary>
    [JsonIgnore]
    public Texture2D Texture2Draw
    {
        get
        {
            // The texture is owned by DBPetMgr's dictionary, not by this object. Until an entry
            // for PetId exists, callers get Unity's shared black texture, and sprites built in
            // that state are cut from it.
            if (DBPetMgr.Instance.PetImageTexture.ContainsKey(PetId))
            {
                return DBPetMgr.Instance.PetImageTexture[PetId];
            }
            else
            {
                return Texture2D.blackTexture;
            }
        }
    }
    [JsonIgnore]
    public DateTime PublishDate
    {
        get
        {
            if (_publishDate == DateTime.MaxValue)
            {
                // CreationTimestamp counts milliseconds after Utility.EpochStart; for example,
                // 1000 gives EpochStart plus one second, then converted to local time. The result
                // is cached, so a later change to CreationTimestamp does not show here.
                _publishDate = Utility.EpochStart.AddMilliseconds(CreationTimestamp).ToLocalTime();
            }
            return _publishDate;
        }
    }
    private static SpriteData SpriteList
    {
        get
        {
            if (_spriteList == null)
            {
                // The "sprite" TextAsset is parsed once on first use and the result is shared by
                // every PetInfo instance.
                _spriteList = JsonConvert.DeserializeObject<SpriteData>(Resources.Load<TextAsset>("sprite").text);
            }
            return _spriteList;
        }
    }
	[JsonIgnore]
	public Sprite PreviewImage
	{
		get
		{
            // Returns null instead of throwing when the sprites have not been built yet.
            if (!Sprite2Render.ContainsKey("stillpreview"))
				return null;
            else
                return Sprite2Render["stillpreview"];
		}
	}

    private static SpriteData _spriteList = null;
    private static readonly Vector2 centerPivot = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Get the default image render.
    /// </summary>
    public Sprite DefaultImage
    {
        get
        {
            // Returns null only when neither the default sprite nor the still preview exists.
            if (!Sprite2Render.ContainsKey("default") && !Sprite2Render.ContainsKey("stillpreview"))
                return null;
            else
            {
                // Falls back to the still preview when no clothes are worn (a null or empty
                // string, or the "-----" marker) or when no default sprite exists. For example,
                // "-----" returns stillpreview even when a default sprite is present.
                if (string.IsNullOrEmpty(this.WearingClothesAsString) || this.WearingClothesAsString == "-----" || !Sprite2Render.ContainsKey("default"))
                {
                    return Sprite2Render["stillpreview"];
                }
                else
                {
                    return Sprite2Render["default"];
                }
            }
        }
    }
    /// <summary>
    /// Walks pets from id 1 upward, one at a time. Each pet's PNG is downloaded (up to 524288
    /// bytes), its left 256x256 square is overwritten with the square at x=256, and the result is
    /// re-uploaded to the same storage path before the next id starts.
    /// </summary>
    public static void LoadAndCopyPet()
    {
        int nextPetId = 1;
        // Declared null first so that the lambda can refer to itself for the next recursive call.
        Action<int> LoadEach = null;
        LoadEach = (int petID) =>
        {
            FirebaseStorage.DefaultInstance.GetReferenceFromUrl(string.Format("gs://YOUR_PROJECT_ID.appspot.com/PetSprite/{0}.png", petID)).GetBytesAsync(524288L).ContinueWith((byteDownloadTask) =>
            {
                if (byteDownloadTask.IsCompleted)
                {
                    // The 0x0 size is only a start; LoadImage resizes the texture to the decoded
                    // PNG.
                    Texture2D tex = new Texture2D(0, 0);
                    tex.LoadImage(byteDownloadTask.Result);
                    tex.filterMode = FilterMode.Point;
                    // GetPixels reads the 256x256 block starting at x=256, y=0, and SetPixels
                    // writes it at the origin. The image therefore needs to be at least 512 wide
                    // and 256 high.
                    var background = tex.GetPixels(256, 0, 256, 256);
                    tex.SetPixels(0, 0, 256, 256,background);
                    tex.Apply();
                    byte[] byteData = tex.EncodeToPNG();
                    StorageReference petImageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(string.Format("gs://YOUR_PROJECT_ID.appspot.com/PetSprite/{0}.png", petID));
                    petImageReference.PutBytesAsync(byteData).ContinueWith((uploadPetImage) =>
                    {
                        if (uploadPetImage.IsFaulted || uploadPetImage.IsCanceled)
                        {
                            // Handle any errors
                            if (uploadPetImage.Exception != null)
                            {
                                Debug.LogError(uploadPetImage.Exception.InnerExceptions[0].Message);
                            }
                        }
                        else if (uploadPetImage.IsCompleted)
                        {
                            // Only a successful upload moves on to the next id. A failed upload is
                            // logged and ends the chain.
                            nextPetId++;
                            LoadEach(nextPetId);
                        }
                    });
                }
            });
        };
        LoadEach(nextPetId);
        
    }
    /// <summary>
    /// Claims the next id from counter/petId in a transaction, then runs three independent writes
    /// (pet info, server timestamps, image upload); OnFinishPublish(true) fires only after all
    /// three succeed, and a failure in any of them is logged and reported as false.
    /// </summary>
    public static void PublicPet(OfflinePet offlinePet, Action<bool> OnFinishPublish)
    {
        long newPetId = -1;
        // The transaction reads the shared counter and writes counter+1, and that incremented
        // value becomes the new pet's id; for example, a stored 41 gives id 42. The handler can
        // run more than once, so newPetId holds the value from the run that committed. If the node
        // is null, the data is left as it is and newPetId stays -1.
        DBRef.PetReference.Child("counter/petId").RunTransaction((mutableData) =>
           {
               if (mutableData.Value != null)
               {
                   newPetId = (long)mutableData.Value;
                   newPetId += 1;
                   mutableData.Value = newPetId;
               }
               return TransactionResult.Success(mutableData);
           }).ContinueWith((claimPetId) =>
           {
               if (claimPetId.IsFaulted || claimPetId.IsCanceled)
               {
                   OnFinishPublish(false);
               }
               else if (claimPetId.IsCompleted && newPetId > 0)
               {
                   bool petInfo = false, petImage = false, petTime = false;
                   Texture2D oldTex =  offlinePet.Image;
                   // Copies offlinePet.Image into a new texture, so the texture cached for the
                   // published pet is a separate object from the offline one.
                   Texture2D newTex = new Texture2D(oldTex.width, oldTex.height);
                   newTex.SetPixels(offlinePet.Image.GetPixels());
                   newTex.Apply();
                   newTex.filterMode = FilterMode.Point;
                   PetInfo Pet2Save = new PetInfo
                   {
                       PetId = (int)newPetId,
                       Name = offlinePet.Name,
                       GenderIsMale = offlinePet.GenderIsMale,
                       Description = offlinePet.Desc,
                       Creator = DBUserMgr.Instance.SelfUserId,
                       CurrentOwner = DBUserMgr.Instance.SelfUserId,
                       TotalLikeCount = 0,
                       CreationTimestamp = (long)DateTime.UtcNow.Subtract(Utility.EpochStart).TotalMilliseconds,
                       //3. BodyPart2Save                                                             
                       BodyPart2Save = offlinePet.BodyPart.ToDictionary(
                           (kvp) => { return kvp.Key; },
                           (kvp) => { return new RectTransformSerializable(kvp.Value); }
                       ),
                       UnlockedBodyAsString = offlinePet.UnlockedBody,
                   };
                   // This must come before RebuildAndCreateAllSprite2Render, which cuts the
                   // sprites from Texture2Draw and would otherwise get the black texture.
                   // Dictionary.Add throws if the id is already a key.
                   DBPetMgr.Instance.PetImageTexture.Add((int)newPetId, newTex);
                   // Serializes the body layout into the field that is actually stored, because
                   // BodyPart2Save itself is ignored by JSON.
                   Pet2Save.BodayPartShapeAsString = JsonConvert.SerializeObject(Pet2Save.BodyPart2Save);
                   Pet2Save.RebuildAndCreateAllSprite2Render();
                   // Each of the three continuations sets its flag and then calls this. Only a
                   // call that finds all three flags true caches the pet under its id and reports
                   // success.
                   Action waitForAll = () =>
                    {
                        if (petInfo && petImage && petTime)
                        {
                            if (DBPetMgr.Instance.PetCacheWithId.ContainsKey(Pet2Save.PetId))
                            {
                                DBPetMgr.Instance.PetCacheWithId[Pet2Save.PetId] = Pet2Save;
                            }
                            else
                            {
                                DBPetMgr.Instance.PetCacheWithId.Add(Pet2Save.PetId, Pet2Save);
                            }
                            OnFinishPublish(true);
                        }
                    };

                   //4. Pet Info
                   JObject data = JObject.FromObject(Pet2Save);
                   // creationTime is removed from the info write because the multi-path update
                   // below sets it to ServerValue.Timestamp. The local UtcNow value stays only on
                   // the cached object.
                   data.Remove("creationTime");
                   // SetRawJsonValueAsync replaces the whole publishedPet/{id} node. It runs at
                   // the same time as the root update, which also writes creationTime under that
                   // node.
                   DBRef.PetReference.Child("publishedPet/" + newPetId).SetRawJsonValueAsync(data.ToString()).ContinueWith(setPetInfo =>
                   {
                       if (setPetInfo.IsCanceled || setPetInfo.IsFaulted)
                       {
                           // Handle any errors
                           if (setPetInfo.Exception != null)
                           {
                               Debug.LogError(setPetInfo.Exception.InnerExceptions[0].Message);
                           }
                           OnFinishPublish(false);
                       }
                       else if (setPetInfo.IsCompleted)
                       {
                           petInfo = true;
                           waitForAll();
                       }
                   });
                   
                   // Set the pet.	
                   {
                       string selfUserId = DBUserMgr.Instance.SelfUserId;
                       // One multi-path update writes the server creation time, the availability
                       // entry and the owner's petIdList entry together. The paths are absolute
                       // from the database root.
                       Dictionary<string, object> dictUpdateRoot = new Dictionary<string, object>();
                       // Time
                       dictUpdateRoot["/pet/publishedPet/" + newPetId + "/creationTime"] = ServerValue.Timestamp;
                       // Pet availability
                       dictUpdateRoot["/pet/petAvailability/" + newPetId] = ServerValue.Timestamp;
                       // Self pet list
                       dictUpdateRoot["/user-data/petCollection/" + selfUserId + "/petIdList/" + newPetId] = 0;
                       // 5. Timestamp
                       FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(dictUpdateRoot).ContinueWith(setTimestamp =>
                       {
                           if (setTimestamp.IsCanceled || setTimestamp.IsFaulted)
                           {
                               // Handle any errors
                               if (setTimestamp.Exception != null)
                               {
                                   Debug.LogError(setTimestamp.Exception.InnerExceptions[0].Message);
                               }
                               OnFinishPublish(false);
                           }
                           else if (setTimestamp.IsCompleted)
                           {
                               petTime = true;
                               waitForAll();
                           }
                       });
                   }

                   
                   
                   // Texture2Draw resolves to the newTex cached above, so the uploaded PNG is the
                   // copy of the offline image.
                   byte[] byteData = Pet2Save.Texture2Draw.EncodeToPNG();
                   StorageReference petImageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(string.Format("gs://YOUR_PROJECT_ID.appspot.com/PetSprite/{0}.png", newPetId));
                   petImageReference.PutBytesAsync(byteData).ContinueWith(uploadPetImage => 
                   {
                       if (uploadPetImage.IsFaulted || uploadPetImage.IsCanceled)
                       {
                           // Handle any errors
                           if (uploadPetImage.Exception != null)
                           {
                               Debug.LogError(uploadPetImage.Exception.InnerExceptions[0].Message);
                           }
                           OnFinishPublish(false);
                       }
                       else if (uploadPetImage.IsCompleted)
                       {
                           petImage = true;
                           waitForAll();
                       }
                   });
               }
           });
    }
    /// <summary>
    /// Uploads tex over the pet's stored PNG and makes tex the cached texture only after the upload
    /// succeeds. Sprite2Render is not rebuilt here, so the existing sprites still show the old
    /// texture until one of the rebuild methods runs.
    /// </summary>
    public void UpdatePetDefaultImage(Texture2D tex)
    {
        byte[] byteData = tex.EncodeToPNG();
        StorageReference petImageReference = FirebaseStorage.DefaultInstance.GetReferenceFromUrl(string.Format("gs://YOUR_PROJECT_ID.appspot.com/PetSprite/{0}.png", PetId));
        petImageReference.PutBytesAsync(byteData).ContinueWith(uploadPetImage =>
        {
            if (uploadPetImage.IsFaulted || uploadPetImage.IsCanceled)
            {
                // Handle any errors
                if (uploadPetImage.Exception != null)
                {
                    Debug.LogError(uploadPetImage.Exception.InnerExceptions[0].Message);
                }
            }
            else if (uploadPetImage.IsCompleted)
            {
                if (DBPetMgr.Instance.PetImageTexture.ContainsKey(PetId))
                {
                    DBPetMgr.Instance.PetImageTexture[PetId] = tex;
                }
                else
                {
                    DBPetMgr.Instance.PetImageTexture.Add(PetId, tex);
                }
            }
        });
    }
    /// <summary>
    /// Clears Sprite2Render and creates one sprite for each entry in SpriteList.AllRect. Each
    /// sprite is that rectangle of Texture2Draw at 99.5 pixels per unit with a centred pivot, and
    /// its name doubles as its key.
    /// </summary>
    public void RebuildAndCreateAllSprite2Render()
    {
        Sprite2Render.Clear();
        foreach (var pair in SpriteList.AllRect)
        {
            Sprite newSpriteRender = Sprite.Create(Texture2Draw, pair.Value, centerPivot, 99.5f, 0, SpriteMeshType.FullRect);
            newSpriteRender.name = pair.Key;
            Sprite2Render.Add(newSpriteRender.name, newSpriteRender);
        }
    }
    /// <summary>
    /// Replaces only the stillpreview and default sprites and leaves every other entry in place.
    /// The earlier removals keep Dictionary.Add from throwing on an existing key.
    /// </summary>
    public void RebuildAndCreatePreviewSprite()
    {
        if (Sprite2Render.ContainsKey("stillpreview"))
        {
            Sprite2Render.Remove("stillpreview");
        }
        if (Sprite2Render.ContainsKey("default"))
        {
            Sprite2Render.Remove("default");
        }
        //Still preview
        Sprite newSpriteRender = Sprite.Create(Texture2Draw, SpriteList.AllRect["stillpreview"], centerPivot, 99.5f, 0, SpriteMeshType.FullRect);
        newSpriteRender.name = "stillpreview";
        Sprite2Render.Add(newSpriteRender.name, newSpriteRender);

        //Default
        Sprite theDefaultSpriteRender = Sprite.Create(Texture2Draw, SpriteList.AllRect["default"], centerPivot, 99.5f, 0, SpriteMeshType.FullRect);
        theDefaultSpriteRender.name = "default";
        Sprite2Render.Add(theDefaultSpriteRender.name, theDefaultSpriteRender);
    }
    /// <summary>
    /// Reads the server likeCount once. The callback runs only when a value exists, so it is not
    /// called on failure or when the node is missing. The cast goes through long because the
    /// database returns whole numbers as long.
    /// </summary>
    public void GetLastestLikeCount(Action<int> OnGetLikeCount)
    {
        DBRef.PetReference.Child("publishedPet/" + this.PetId + "/likeCount").GetValueAsync().ContinueWith(task =>
        {
            if (task.IsCompleted && !task.IsFaulted && !task.IsCanceled && task.Result != null && task.Result.Value != null)
            {
                this.TotalLikeCount = (int)(long)task.Result.Value;
                OnGetLikeCount(this.TotalLikeCount);
            }
        }
        );
    }
    /// <summary>
    /// Raises likeCount in a transaction, then records the like under likedContent for the current
    /// user. It also sends a NewLikePet notification to the current owner unless the owner is the
    /// user who liked.
    /// </summary>
    public void LikePet(Action onMutateFinish = null)
    {
        if (this.IsLiked || this.Loading)
            return;
        else
        {
            // The local count is raised at once for the UI, then overwritten with the server value
            // on success. On failure, IsLiked, Loading and the count are put back.
            this.Loading = this.IsLiked = true;
            this.TotalLikeCount++;
            DBRef.PetReference.Child("publishedPet/" + this.PetId + "/likeCount").RunTransaction(mutableData =>
            {
                // Only an existing count is raised; for example, 7 becomes 8.
                if (mutableData != null && mutableData.Value != null)
                {
                    long countModified = (long)mutableData.Value;
                    countModified++;
                    mutableData.Value = countModified;
                }
                return TransactionResult.Success(mutableData);
            })
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        this.Loading = this.IsLiked = false;
                        this.TotalLikeCount--;
                        return;
                    }
                    if (task.IsCompleted && task.Result != null && task.Result.Value != null)
                    {
                        // This write is started without waiting for it, and its result is not
                        // checked.
                        DBRef.UserDataReference.Child("likedContent/" + DBUserMgr.Instance.SelfUserId + "/" + PetId).SetValueAsync(true);
                        if(this.CurrentOwner != DBUserMgr.Instance.SelfUserId)
                        {
                            DBNotification newNotification = new DBNotification(this, eUserNotificationMessageType.NewLikePet, string.Empty);
                            newNotification.Upload2User(this.CurrentOwner);
                        }
                        // The server value replaces the optimistic local count. For example, a
                        // local 8 becomes 10 if two other likes landed in the meantime.
                        this.TotalLikeCount = (int)(long)task.Result.Value;
                        this.IsLiked = true;
                        this.Loading = false;
                        if (onMutateFinish != null)
                            onMutateFinish();
                    }
                });
        }
    }
    /// <summary>
    /// Mirrors LikePet, but the transaction never takes the stored count below 0: a stored 3
    /// becomes 2, while 0 stays 0.
    /// </summary>
    public void UnLikePet(Action onMutateFinish = null)
    {
        if (!this.IsLiked || this.Loading)
            return;
        else
        {
            this.Loading = true;
            this.IsLiked = false;
            // Same optimistic pattern as LikePet; a failure puts the like and count back.
            this.TotalLikeCount--;
            DBRef.PetReference.Child("publishedPet/" + this.PetId + "/likeCount").RunTransaction(mutableData =>
            {
                if (mutableData != null && mutableData.Value != null)
                {
                    long countModified = (long)mutableData.Value;
                    if(countModified > 0)
                    {
                        countModified--;
                        mutableData.Value = countModified;
                    }                    
                }
                return TransactionResult.Success(mutableData);
            })
                .ContinueWith(task =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        this.Loading = false;
                        this.IsLiked = true;
                        this.TotalLikeCount++;
                        return;
                    }
                    if (task.IsCompleted && task.Result != null && task.Result.Value != null)
                    {
                        // Stores false in the likedContent entry rather than removing it.
                        DBRef.UserDataReference.Child("likedContent/" + DBUserMgr.Instance.SelfUserId + "/" + PetId).SetValueAsync(false);
                        this.TotalLikeCount = (int)(long)task.Result.Value;
                        this.IsLiked = false;
                        this.Loading = false;
                        if (onMutateFinish != null)
                            onMutateFinish();
                    }
                });
        }
    }
    /// <summary>
    /// Update pet name. Pass in null for unmodify content.
    /// </summary>
    /// <param name="newPetName">New pet name.</param>
    /// <param name="newPetDescription">New pet description.</param>
    public void UpdatePetNameDescription(string newPetName = null, string newPetDescription = null)
    {
        // The old values are kept so the local fields can be rolled back if the update fails.
        string oldname = Name;
        string oldDescription = Description;
        if (newPetName != null)
            Name = newPetName;
        if (newPetDescription != null)
            Description = newPetDescription;

        // Only non-null arguments are sent, so UpdateChildrenAsync touches just those keys. When
        // both arguments are null, the dictionary is empty.
        Dictionary<string, object> dictUpdate = new Dictionary<string, object>();
        if (newPetName != null)
            dictUpdate.Add("name", newPetName);
        if (newPetDescription != null)
            dictUpdate.Add("description", newPetDescription);

        
        // The local fields already hold the new values, so a successful update needs no further
        // step.
        DBRef.PetReference.Child("publishedPet/" + this.PetId).UpdateChildrenAsync(dictUpdate).ContinueWith(task =>
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                // Handle any errors
                this.Name = oldname;
                this.Description = oldDescription;
            }
        });
    }
}
