/*
 * Stores the fixed pixel rectangle of each named pet part, the coordinate space the drawing tools
 * address, and looks it up by name. The static constructor fills the table once, and GetBodyRect
 * returns a copy of the stored struct.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct RectFloat {

	public float bodX;
	public float bodY;
	public float bodW;
	public float bodH;
	private static readonly IDictionary<string, RectFloat> BodyRect;

	public RectFloat(float _x, float _y, float _w, float _h){
		bodX = _x;
		bodY = _y;
		bodW = _w;
		bodH = _h;
	}

	/// <summary>
	/// Names match case-sensitively, so eyeL is found and EYEL is not; an unknown name logs an
	/// error and gives an all-zero rectangle.
	/// </summary>
	public static RectFloat GetBodyRect(string bodyKey){
		if (!BodyRect.ContainsKey (bodyKey)) {
			Debug.LogError (bodyKey + "NOT FOUND");
			return new RectFloat (0f, 0f, 0f, 0f);
		}
		return BodyRect [bodyKey];
	}

	static RectFloat(){
		BodyRect = new Dictionary<string, RectFloat> ();
		BodyRect ["mouth"] = new RectFloat (2f, 484f, 34f, 26f);
		BodyRect ["tongue"] = new RectFloat (38f, 484f, 30f, 26f);
		// The lid, blink and close frames of each side sit 42 pixels apart, which PencilTool's
		// eyelid mirroring depends on.
		BodyRect ["eyelidL"] = new RectFloat (70f, 484f, 19f, 26f);
		BodyRect ["eyeblinkL"] = new RectFloat (112f, 484f, 19f, 26f);
		BodyRect ["eyecloseL"] = new RectFloat (154f, 484f, 19f, 26f);
		BodyRect ["eyelidR"] = new RectFloat (91f, 484f, 19f, 26f);
		BodyRect ["eyeblinkR"] = new RectFloat (133f, 484f, 19f, 26f);
		BodyRect ["eyecloseR"] = new RectFloat (175f, 484f, 19f, 26f);
		BodyRect ["eyeball"] = new RectFloat (196f, 484f, 40f, 26f);
		BodyRect ["eyeL"] = new RectFloat (238f, 498f, 16f, 12f);
		BodyRect ["eyeR"] = new RectFloat (238f, 484f, 16f, 12f);
		BodyRect ["head"] = new RectFloat (2f, 422f, 66f, 60f);
		BodyRect ["body"] = new RectFloat (70f, 422f, 82f, 60f);
		BodyRect ["tail"] = new RectFloat (154f, 422f, 76f, 60f);
		BodyRect ["earL"] = new RectFloat (2f, 376f, 36f, 44f);
		BodyRect ["earR"] = new RectFloat (40f, 376f, 36f, 44f);
		BodyRect ["armL"] = new RectFloat (78f, 364f, 38f, 56f);
		BodyRect ["armR"] = new RectFloat (118f, 364f, 38f, 56f);
		BodyRect ["legL"] = new RectFloat (158f, 364f, 38f, 56f);
		BodyRect ["legR"] = new RectFloat (198f, 364f, 38f, 56f);
	}
}
