/*
 * An empty component: attaching it adds no data or behaviour of its own.
 */
using UnityEngine;
using Landfall.DABOMB;
using Landfall.TABG.Inventory;
using UnityEngine.UI;
using Landfall.TABG;

public class DABOMBTAG : MonoBehaviour
{
}
