/*
 * Plain JSON shapes: a PetBox holds a "meta" PetBoxInfo (name and order) and a "list" of pet ids
 * that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


public class PetBoxInfo
{
    [JsonProperty(PropertyName = "name")]
    public string Name;

    [JsonProperty(PropertyName = "order")]
    public int Order;

}

public class PetBox
{
    [JsonProperty(PropertyName = "meta")]
    public PetBoxInfo BoxMeta;

    [JsonProperty(PropertyName = "list")]
    public List<int> PetIdList = new List<int>();

}
