/*
 * An empty component: it adds no behaviour to the GameObject holding it.
 */
using UnityEngine;

public class GlassPaneController : MonoBehaviour
{
}
