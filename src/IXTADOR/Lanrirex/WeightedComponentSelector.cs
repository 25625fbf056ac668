/*
 * Replaces a placeholder obstacle with a randomly chosen prefab. On Start,
 * WeightedComponentSelector reads one bool from a data table, disables both selections, then
 * enables only the WeightedSelection that matches the bool. An enabled WeightedSelection, in
 * Update, finds the first weight set whose bool equals its appliesIf and draws one prefab from it
 * by weight. It then spawns the prefab through the track of its own SceneObstacle, copying that
 * obstacle's settings, and calls Remove on the placeholder.
 */
using System.Collections.Generic;
using UnityEngine;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex
{
    public class WeightedComponentSelector : MonoBehaviour
    {
        public string booleanRef;
        public DataTable dt;

        public WeightedSelection activeWhenTrue;
        public WeightedSelection activeWhenFalse;

        void Start ()
        {
            // When dt is unset, neither selection is touched, so both keep the enabled state set
            // in the inspector.
            if (dt != null)
            {
                if (activeWhenTrue != null)
                {
                    activeWhenTrue.enabled = false;
                }

                if (activeWhenFalse != null)
                {
                    activeWhenFalse.enabled = false;
                }

                // True is passed as the default, as AvatarConfig's lookup does, so an absent entry
                // enables activeWhenTrue.
                DataVar<bool> test = dt.GetBool(booleanRef, true);

                if (test.Value && activeWhenTrue != null)
                {
                    activeWhenTrue.enabled = true;
                }
                else if (test.Value == false && activeWhenFalse != null)
                {
                    activeWhenFalse.enabled = true;
                }
            }
        }

        void Update ()
        {

        }
    }

    [System.Serializable]
    public class WeightedSelection : MonoBehaviour
    {
        [System.Serializable]
        public class WeightedObject
        {
            public float weight;
            public GameObject prefabRef;
        }

        [System.Serializable]
        public class WeightedSet
        {
            public string booleanRef;
            public bool appliesIf;
            public DataTable dt;

            public WeightedObject[] collection;

            private float Sum()
            {
                float rtn = 0;

                // A null collection sums to 0; weights are added exactly as stored.
                if (collection == null)
                {
                    return rtn;
                }

                for (int i = 0; i < collection.Length; i++)
                {
                    rtn += collection[i].weight;
                }

                return rtn;
            }

            public GameObject GetItem()
            {
                float sum = Sum();
                // Example with weights 1 and 3 and a draw of 2.5: 2.5 exceeds 1, so choice becomes
                // 1.5, and 1.5 <= 3 selects index 1.
                float choice = UnityEngine.Random.Range(0.0f, sum);

                int idx = 0;
                if (collection == null || collection.Length == 0)
                {
                    return null;
                }

                for (int i = 0; i < collection.Length; i++)
                {
                    WeightedObject item = collection[i];

                    if (choice <= item.weight)
                    {
                        idx = i;
                        break;
                    }

                    choice = choice - item.weight;
                }

                // Index 0 is the fallback.
                return collection[idx].prefabRef;
            }
        }

        public WeightedSet[] weightSets;



        SceneObstacle sceneObstacle;
        GameObject pObjInst;



        /// <summary>
        /// Cached once here. MakeWeightedItem reads sceneObstacle.gameTrack, so a SceneObstacle
        /// must be on this object before a prefab is spawned.
        /// </summary>
        void Start ()
        {
            sceneObstacle = gameObject.GetComponent<SceneObstacle>();
        }

        WeightedSet PickSet()
        {
            if (weightSets == null)
            {
                return null;
            }

            WeightedSet pSet = null;

            for (int i = 0; i < weightSets.Length; i++)
            {
                WeightedSet item = weightSets[i];

                if (item.dt != null)
                {
                    DataVar<bool> test = item.dt.GetBool(item.booleanRef, true);
                    // The test passes when the stored bool equals appliesIf. Sets without a table
                    // are skipped, and the first match wins, so the order of weightSets sets the
                    // priority.
                    if ((test.Value && item.appliesIf) || (test.Value == false && item.appliesIf == false))
                    {
                        pSet = item;
                        break; // Get outta Dodge!
                    }
                }
            }

            return pSet;
        }

        GameObject MakeWeightedItem()
        {
            WeightedSet set = PickSet();

            if (set == null)
            {
                return null;
            }

            GameObject pPrefab = set.GetItem();

            if (pPrefab != null)
            {
                bool bPooled = false;
                // The bPooled value that MakeInstance fills in is copied onto the new obstacle's
                // bIsPooled below.
                GameObject pItem = sceneObstacle.gameTrack.MakeInstance(pPrefab, transform.position, transform.rotation, out bPooled);

                // The spawned prefab must carry a SceneObstacle. The new obstacle takes this one's
                // prefab, track, static and stacked settings before Reuse is called.
                SceneObstacle so = pItem.GetComponent<SceneObstacle>();
                so.prefab = pPrefab;
                so.gameTrack = sceneObstacle.gameTrack;
                so.bIsStaticInScene = sceneObstacle.bIsStaticInScene;
                so.stacked = sceneObstacle.stacked;
                so.bIsPooled = bPooled;
                so.Reuse();

                return pItem;
            }

            return null;
        }

        /// <summary>
        /// Runs on every frame while enabled: it spawns a replacement, then asks its own obstacle
        /// to remove itself, and pObjInst holds only the latest spawn.
        /// </summary>
        void Update ()
        {
            pObjInst = MakeWeightedItem();
            Remove();
        }

        /// <summary>
        /// Does nothing when Start found no SceneObstacle.
        /// </summary>
        public void Remove()
        {
            if (sceneObstacle != null)
            {
                sceneObstacle.Remove();
            }
        }

        void OnDisable()
        {

        }

        void OnDestroy()
        {
            pObjInst = null;
        }
    }
    
}
