/*
 * Declares an empty class whose constructor takes nothing and does nothing.
 */
using UnityEngine;
using Newtonsoft.Json;

public class PetInfo_old
{
	public PetInfo_old()
	{
	}
}
