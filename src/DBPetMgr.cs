/*
 * Loads published pets by id, and each user's list of owned pet ids, from the Firebase database
 * and storage, and keeps both in memory. For a pet, GetOnePet runs a chain of steps: the database
 * record, then its body layout JSON, then the picture bytes from storage, then the liked flag
 * through ReadIsLiked. Only after all of these does it cache the pet and answer every waiting
 * caller. Calls for an id that is already being read join a waiting list instead of starting a
 * second read. Instance is set in Awake, and ReadIsLiked and GetOwnedPet rely on
 * DBUserMgr.Instance being present.
 */
using System;
using System.Collections.Generic;
using Firebase.Storage;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Published pets and who owns them, read from pet/publishedPet/{id} (the pet, its body layout as JSON) and
/// PetSprite/{id}.png in storage (its picture), and from user-data/petCollection/{userId}, then kept in memory.
/// </summary>
public class DBPetMgr : MonoBehaviour
{
    public static DBPetMgr Instance { get; private set; }

    /// <summary>
    /// 524288 bytes is 512 KiB, the largest picture GetBytesAsync will accept before failing the
    /// read.
    /// </summary>
    const long MaxPictureBytes = 524288L;

    public Dictionary<int, Texture2D> PetImageTexture = new Dictionary<int, Texture2D>();
    /// <summary>A pet being read is here as null until it arrives.</summary>
    public Dictionary<int, PetInfo> PetCacheWithId = new Dictionary<int, PetInfo>();
    /// <summary>The pet ids each user owns.</summary>
    public Dictionary<string, List<int>> PetList = new Dictionary<string, List<int>>();
    public UserPetCollection SelfPetCollection;

    readonly Dictionary<int, List<Action<PetInfo>>> waiting = new Dictionary<int, List<Action<PetInfo>>>();

    void Awake()
    {
        Instance = this;
    }

    public static StorageReference PictureOf(int petId)
    {
        // The pet id is formatted into the storage path, so pet 42 maps to PetSprite/42.png.
        return FirebaseStorage.DefaultInstance.GetReferenceFromUrl(string.Format("gs://YOUR_PROJECT_ID.appspot.com/PetSprite/{0}.png", petId));
    }

    public void GetOnePet(int petId, Action<PetInfo> onGetPet, bool forceRefresh)
    {
        PetInfo cached;
        // A null cache entry means a read is still in flight, so it falls through to the waiting
        // list instead of answering; forceRefresh also skips a cached pet.
        if (!forceRefresh && PetCacheWithId.TryGetValue(petId, out cached) && cached != null)
        {
            onGetPet(cached);
            return;
        }
        List<Action<PetInfo>> callbacks;
        // A read for this id is already running, so the callback just joins it and no second
        // request is made.
        if (waiting.TryGetValue(petId, out callbacks))
        {
            callbacks.Add(onGetPet);
            return;
        }
        waiting[petId] = new List<Action<PetInfo>> { onGetPet };
        // The null placeholder marks the read as in progress. A pet that is already cached
        // (forceRefresh) is kept, so it stays available until the new copy arrives.
        if (!PetCacheWithId.ContainsKey(petId))
        {
            PetCacheWithId[petId] = null;
        }
        DBRef.PetReference.Child("publishedPet/" + petId).GetValueAsync().ContinueWith(task =>
        {
            // On failure the waiting callbacks are dropped without being called. Only the null
            // placeholder is removed, so an earlier cached pet survives a failed refresh.
            if (task.IsFaulted || task.IsCanceled || !task.Result.Exists)
            {
                Debug.LogError("Pet " + petId + " is not published.");
                waiting.Remove(petId);
                if (PetCacheWithId.ContainsKey(petId) && PetCacheWithId[petId] == null)
                {
                    PetCacheWithId.Remove(petId);
                }
                return;
            }
            PetInfo pet = JsonConvert.DeserializeObject<PetInfo>(task.Result.GetRawJsonValue());
            // The body layout is a JSON string inside the pet record and needs a second parse; a
            // missing string becomes "{}", an empty layout.
            pet.BodyPart2Save = JsonConvert.DeserializeObject<Dictionary<string, RectTransformSerializable>>(pet.BodayPartShapeAsString ?? "{}");
            PictureOf(petId).GetBytesAsync(MaxPictureBytes).ContinueWith(pictureTask =>
            {
                // A failed picture read does not stop the load: the pet is still built and
                // delivered, just without an entry in PetImageTexture.
                if (!pictureTask.IsFaulted && !pictureTask.IsCanceled)
                {
                    // The 2x2 size is replaced by the image's own size when LoadImage decodes the
                    // bytes; point filtering keeps pixel art sharp when scaled.
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(pictureTask.Result);
                    texture.filterMode = FilterMode.Point;
                    PetImageTexture[petId] = texture;
                }
                pet.RebuildAndCreateAllSprite2Render();
                ReadIsLiked(pet, () =>
                {
                    // The pet is cached and the list taken out of waiting before any callback
                    // runs. A callback that asks for the same pet again therefore hits the cache
                    // instead of joining a list that is never answered.
                    PetCacheWithId[petId] = pet;
                    List<Action<PetInfo>> ready = waiting[petId];
                    waiting.Remove(petId);
                    ready.ForEach(each => each(pet));
                });
            });
        });
    }

    /// <summary>Whether the signed-in user likes the pet, from user-data/likedContent.</summary>
    static void ReadIsLiked(PetInfo pet, Action onRead)
    {
        // Signed out: IsLiked is left as it was and the chain continues at once.
        if (string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            onRead();
            return;
        }
        DBRef.UserDataReference.Child("likedContent/" + DBUserMgr.Instance.SelfUserId + "/" + pet.PetId).GetValueAsync().ContinueWith(task =>
        {
            // Only a stored boolean true counts as liked; a missing node, another type or a failed
            // read all give false.
            pet.IsLiked = !task.IsFaulted && task.Result.Value is bool && (bool)task.Result.Value;
            onRead();
        });
    }

    /// <summary>The ids of the pets a user owns; the signed-in user's collection is kept as SelfPetCollection.</summary>
    public void GetOwnedPet(string userId, Action<List<int>> onGetPetList, bool forceRefresh)
    {
        // A cached list is returned as is, even an empty one, unless forceRefresh is set.
        List<int> cached;
        if (!forceRefresh && PetList.TryGetValue(userId, out cached))
        {
            onGetPetList(cached);
            return;
        }
        DBRef.UserDataReference.Child("petCollection/" + userId).GetValueAsync().ContinueWith(task =>
        {
            // A failed read or a missing node gives an empty collection, and its empty id list is
            // cached like any other.
            UserPetCollection collection = task.IsFaulted || !task.Result.Exists
                ? new UserPetCollection()
                : JsonConvert.DeserializeObject<UserPetCollection>(task.Result.GetRawJsonValue());
            List<int> petIds = collection.ConvertData();
            PetList[userId] = petIds;
            // Only the signed-in user's full collection object is kept; for other users, just the
            // ids are cached.
            if (userId == DBUserMgr.Instance.SelfUserId)
            {
                SelfPetCollection = collection;
            }
            onGetPetList(petIds);
        });
    }
}
