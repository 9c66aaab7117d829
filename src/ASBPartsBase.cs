/*
 * Empty MonoBehaviour base that the ASB button, card and player components derive from.
 */
using UnityEngine;

public class ASBPartsBase : MonoBehaviour
{
}
