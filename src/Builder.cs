/*
 * Static helpers that create GameObjects at a local x, y (z 0) under an optional parent and attach
 * components. Sprite, Text, Button and Box all build on Go and Add, so every part they make sits
 * at its given offset. Box wires a complete MessageBox: a Panel child with title, message,
 * picture, ray, OK and X buttons, plus four empty item lists.
 */
using UnityEngine;
using System.Collections.Generic;

// Builds the objects that Unity keeps in its scene and prefab files (not written here): the host's part of the project.
public static class Builder
{
	public static GameObject Go(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		// With a null parent the object stays at the scene root, so x and y act as world
		// coordinates.
		if (null != parent) {
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x, float y) where T : Component
	{
		return Go(name, parent, x, y).AddComponent<T>();
	}

	public static tk2dSprite Sprite(string name, Transform parent, string spriteName, float x, float y)
	{
		tk2dSprite sprite = Add<tk2dSprite>(name, parent, x, y);
		sprite.SetSprite(spriteName);
		return sprite;
	}

	public static tk2dSlicedSprite Sliced(string name, Transform parent, string spriteName, float x, float y)
	{
		tk2dSlicedSprite sprite = Add<tk2dSlicedSprite>(name, parent, x, y);
		sprite.SetSprite(spriteName);
		return sprite;
	}

	public static tk2dTextMesh Text(string name, Transform parent, string text, float x, float y)
	{
		tk2dTextMesh textMesh = Add<tk2dTextMesh>(name, parent, x, y);
		textMesh.text = text;
		// Each label gets an empty TextMesh child named name + "Bangla". LocalTextSetter finds it
		// with GetComponentInChildren and fills it when Bangla is shown.
		Add<TextMesh>(name + "Bangla", textMesh.transform, 0, 0);
		return textMesh;
	}

	public static tk2dUIItem Button(string name, Transform parent, GameObject target, string method, string label, float x, float y)
	{
		tk2dUIItem item = Add<tk2dUIItem>(name, parent, x, y);
		item.gameObject.AddComponent<BoxCollider>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		// A null label makes a bare button, for callers that add their own sprites.
		if (null != label) {
			Text(name + "Text", item.transform, label, 0, 0);
		}
		return item;
	}

	public static MessageBox Box(string name, string title, string message)
	{
		MessageBox box = Add<MessageBox>(name, null, 0, 0);
		box.gameObject.AddComponent<AudioSource>();
		box.panelTransform = Go("Panel", box.transform, 0, 0).transform;
		box.textTitle = Text("Title", box.panelTransform, title, 0, 1.5f);
		box.textMessage = Text("Message", box.panelTransform, message, 0, 0.5f);
		box.spritePic = Sprite("Pic", box.panelTransform, "blank", 0, 0.8f);
		box.goRay = Sprite("Ray", box.panelTransform, "ray", 0, 0.8f).gameObject;
		// Both buttons start with no target or method. Callers that need them set
		// sendMessageTarget and the method name afterwards.
		box.buttonAccept = Button("ButtonYes", box.panelTransform, null, null, "OK", 0.8f, -1.2f);
		box.buttonCancel = Button("ButtonNo", box.panelTransform, null, null, "X", 2.2f, 1.5f);
		box.listLeftItems = new List<GameObject>();
		box.listRightItems = new List<GameObject>();
		box.listTopItems = new List<GameObject>();
		box.listBottomItems = new List<GameObject>();
		return box;
	}
}
