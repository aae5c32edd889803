/*
 * Plays the inherited audio on collisions only while this object touches at least one region
 * object, meaning an object carrying a component of the type named in targetRegionTypeName. Start
 * resolves that name with Type.GetType, and if it can't be resolved every collision enter plays.
 * Enters from region objects are recorded instead of played, exits remove them, and enters from
 * anything else play only while at least one region is recorded.
 */
using System;
using System.Collections.Generic;
using shared;
using UnityEngine;

namespace audio
{
    public class AudioPlayCollisionInRegion : AudioPlayer, IHaveCollisionProxy
    {
        [SerializeField]
        [Tooltip("While in contact with this, allow sounds. Type name with namespaces. Ignores inheritance, includes components, and must be in this assembly. E.g. \"shared.move.CollisionBehaviour\"")]
        private string targetRegionTypeName;
        private Type targetRegionType;

        private List<GameObject> targetRegionsInRange = new List<GameObject>();

        #region Monobehaviour

        public void Start()
        {
            targetRegionType = Type.GetType(targetRegionTypeName);
        }

        #endregion
        #region IHaveCollisionProxy

        public void HandleCollisionEnter(GameObject other, string args)
        {
            if (targetRegionType == null) {
                Play();
                return;
            }

            Component targetRegionComp = other.GetComponent(targetRegionType);
            if (targetRegionComp != null) {
                // Keeping each region once means a single exit's Remove fully clears it.
                if (!targetRegionsInRange.Contains(other)) {
                    targetRegionsInRange.Add(other);
                }
                return;
            }

            if (targetRegionsInRange.Count > 0) {
                Play();
            }
        }

        public void HandleCollisionExit(GameObject other, string args)
        {
            if (targetRegionType == null) {
                return;
            }

            Component targetRegionComp = other.GetComponent(targetRegionType);
            if (targetRegionComp != null) {
                targetRegionsInRange.Remove(other);
            }
        }

        #endregion
    }
}
