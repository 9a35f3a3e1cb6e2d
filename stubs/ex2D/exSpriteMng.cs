// Stand-in for ex2D's exSpriteMng: the sprite manager that sits on the camera drawing the ex2D sprites.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class exSpriteMng : MonoBehaviour
{
}
