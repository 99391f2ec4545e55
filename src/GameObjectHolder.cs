/*
 * A serializable ObjectHolder of GameObject, so Unity can store it in fields.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectHolder : ObjectHolder<GameObject>
{
}
