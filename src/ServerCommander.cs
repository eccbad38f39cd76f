/*
 * An empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using Landfall.Network;
using Landfall.DABOMB;
using Landfall.PerfSystem;
using Landfall.TABG;

public class ServerCommander : MonoBehaviour

{
}
