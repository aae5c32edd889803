/*
 * Casts a fan of rays from an object and weighs what they hit. Rays are stored in the object's
 * local frame and are rotated by its current rotation and offset by its position at evaluation
 * time, so they follow the object. Each ray's nearest hit is tested against two caller-supplied
 * predicates. One overload then picks a winning side; the other bends a steering vector.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace input.ai
{
    public class Raycaster
    {
        /// <summary>
        /// Every layer except the built-in Ignore Raycast layer.
        /// </summary>
        private static readonly LayerMask includeRaycastMask_s = ~LayerMask.GetMask("Ignore Raycast");

        Transform containingObject;

        public delegate bool DoICareAboutThis(GameObject detected);
        DoICareAboutThis isGood, isBad;

        /// <summary>
        /// The three lists are parallel: index i in each describes the same ray.
        /// </summary>
        List<Vector3> rayOrigins = new List<Vector3>();
        List<Vector3> directions = new List<Vector3>();
        List<float> distances = new List<float>();

        public Raycaster(Transform containingObject, DoICareAboutThis isGood, DoICareAboutThis isBad)
        {
            this.containingObject = containingObject;
            this.isGood = isGood;
            this.isBad = isBad;
        }

        /// <summary>
        /// Adds a centre ray plus numRaysPerSide pairs turned by plus and minus anglePerAdditional
        /// times r about up. For example, 2 per side at 15 degrees gives rays at 0, ±15 and ±30
        /// degrees.
        /// </summary>
        public void AddRays(Vector3 origin, Vector3 direction, Vector3 up, int numRaysPerSide, float anglePerAdditional, float distance)
        {
            AddRay(origin, direction, distance);
            for (int r = 1; r <= numRaysPerSide; r++)
            {
                var deltaQ = Quaternion.AngleAxis(anglePerAdditional * r, up);
                AddRay(origin, deltaQ * direction, distance);
                AddRay(origin, Quaternion.Inverse(deltaQ) * direction, distance);
            }
        }

        public void AddRay(Vector3 origin, Vector3 direction, float distance)
        {
            rayOrigins.Add(origin);
            directions.Add(direction.normalized);
            distances.Add(distance);
        }

        /// <summary>
        /// Returns null when no ray hit anything either predicate accepts. Otherwise it returns
        /// true when goods are at least as many as bads, so ties go to goods, and false when bads
        /// win. detecteds holds the winning side's distinct objects. One object can be counted on
        /// both sides.
        /// </summary>
        public bool? Evaluate(out GameObject[] detecteds)
        {
            var goods = new List<GameObject>();
            var bads = new List<GameObject>();
            for (int i = 0; i < directions.Count; i++)
            {
                RaycastHit hit;
                if (Physics.Raycast(containingObject.position + containingObject.rotation * rayOrigins[i], containingObject.rotation * directions[i], out hit, distances[i], includeRaycastMask_s))
                {
                    GameObject go = hit.collider.gameObject;

                    if (isGood != null && isGood.Invoke(go) && !goods.Contains(go))
                    {
                        goods.Add(go);
                    }
                    if (isBad != null && isBad.Invoke(go) && !bads.Contains(go))
                    {
                        bads.Add(go);
                    }
                }
            }

            if (goods.Count == 0 && bads.Count == 0)
            {
                detecteds = new GameObject[] { };
                return null;
            }

            detecteds = goods.Count >= bads.Count ? goods.ToArray() : bads.ToArray();
            return goods.Count >= bads.Count;
        }

        /// <summary>
        /// Unlike the other overload, this counts per ray rather than per object, so an object
        /// struck by three rays contributes three times.
        /// </summary>
        public Vector3 Evaluate(Vector3 defaultVector, float goodWeight, float badWeight)
        {
            var goods = new List<Vector3>();
            var bads = new List<Vector3>();
            for (int i = 0; i < directions.Count; i++)
            {
                RaycastHit hit;
                if (Physics.Raycast(containingObject.position + containingObject.rotation * rayOrigins[i], containingObject.rotation * directions[i], out hit, distances[i], includeRaycastMask_s))
                {
                    GameObject go = hit.collider.gameObject;

                    if (isGood != null && isGood.Invoke(go))
                    {
                        goods.Add(directions[i]);
                    }
                    if (isBad != null && isBad.Invoke(go))
                    {
                        bads.Add(directions[i]);
                    }
                }
            }

            Vector3 returnVect = defaultVector;

            for (int i = 0; i < goods.Count; i++)
            {
                // Each good ray pulls the result toward its local-frame direction, scaled by
                // goodWeight.
                returnVect += goods[i] * goodWeight;
            }

            for (int i = 0; i < bads.Count; i++)
            {
                Vector3 cross = Vector3.Cross(bads[i], defaultVector);
                float angle = Vector3.Angle(bads[i], defaultVector);
                // Turning the bad ray about its cross product with defaultVector by twice their
                // angle mirrors it across defaultVector. A bad ray 30 degrees to one side adds a
                // vector 30 degrees to the other side, scaled by badWeight.
                Vector3 rotatedRay = Quaternion.AngleAxis(angle * 2f, cross) * bads[i];
                returnVect += rotatedRay * badWeight;
            }

            return returnVect;
        }
    }
}
