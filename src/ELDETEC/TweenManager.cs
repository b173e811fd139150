/*
 * Empty class deriving from SingletonMonoBehaviour over itself; adds no members.
 */
using UnityEngine;

namespace ELDETEC
{
	public class TweenManager : SingletonMonoBehaviour<TweenManager> {
    }
}
