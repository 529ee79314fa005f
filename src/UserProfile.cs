/*
 * Holds one user's profile in the shape Newtonsoft.Json reads and writes, with each attributed
 * field mapped to a camel-case key. Public fields without an attribute use their own names, and
 * UserAvatarSetting is left out of JSON. MakeSprite turns a comma-separated list of colour values
 * into a square, point-filtered Sprite, three values per pixel.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
public class UserProfile
{
    [JsonProperty(PropertyName = "username")]
    public string Username = "Unknown";
    [JsonProperty(PropertyName = "creationTime")]
    public long AccountCreationTime;
    [JsonProperty(PropertyName = "email")]
    public string UserEmailAddress;
    [JsonProperty(PropertyName = "userId")]
    public string UserId;
    [JsonProperty(PropertyName = "usernameToLower")]
    public string UsernameToLower;
    [JsonProperty(PropertyName = "noticeTokens")]
    public string NoticeTokens;
    [JsonProperty(PropertyName = "avatar")]
    public string UserAvatar;
    [JsonProperty(PropertyName = "noticeFilter")]
    public long NoticeFilter;
    [JsonProperty(PropertyName = "isOnline")]
    public bool IsOnline;
    [JsonProperty(PropertyName = "lastOnline")]
    public long LastOnline;
    public string UserAbout;
    [JsonIgnore]
    public string UserAvatarSetting;
    public Sprite AvatarImage;
    public UserProfile()
    {
    }
    //Make UserAvatar to Image
    public Sprite MakeSprite(string mergedRGBString)
    {
        //Check if empty string
        if (String.IsNullOrEmpty(mergedRGBString))
        {
            // Null or empty input gives no sprite, so callers must allow for null.
            return null;
        }

        //Parse String to Int array
        string[] rgbStringArray = mergedRGBString.Split(',');
        int[] rgbArray = new int[rgbStringArray.Length];
        for (int i = 0; i < rgbStringArray.Length; i++)
        {
            int outValue;
            if (Int32.TryParse(rgbStringArray[i], out outValue))
            {
                rgbArray[i] = outValue;
            }
            else
            {
                // The bad entry is left at 0 and parsing goes on.
                Debug.LogError("Some Thing Wrong with the RGB String " + rgbStringArray[i]);
            }
        }

        //Calculate Image Width
        int imageWidth = (int)Mathf.Sqrt(rgbArray.Length / 3);

        //Create Image Texture
        Texture2D avatarTexture = new Texture2D(imageWidth, imageWidth, TextureFormat.RGBA32, false);
        // Point filtering keeps each avatar pixel a sharp block when scaled.
        avatarTexture.filterMode = FilterMode.Point;

        //Iterate through avatar image
        int counter = 0;
        // Width is the floor of the square root of a third of the count: 48 values give 16 pixels,
        // 4 wide. Rows run from the top, since texture row 0 is the bottom.
        for (int y = avatarTexture.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < avatarTexture.width; x++)
            {
                Color newColor = new Color(0, 0, 0, 0);
                // A -1 red value marks a transparent pixel, and its triple is still consumed.
                if (rgbArray[counter] != -1)
                {
                    newColor = new Color(rgbArray[counter] / 255f, rgbArray[counter + 1] / 255f, rgbArray[counter + 2] / 255f, 1f);
                }

                avatarTexture.SetPixel(x, y, newColor);
                counter += 3;

            }
        }
        // Apply uploads the SetPixel changes to the GPU texture.
        avatarTexture.Apply();

        //Create Image Sprite
        Sprite avatarSprite = Sprite.Create(avatarTexture, new Rect(0, 0, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect, Vector4.zero);

        //Return Sprite
        return avatarSprite;
    }
}
