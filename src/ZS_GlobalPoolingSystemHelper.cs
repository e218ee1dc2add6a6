/*
 * Spreads pool warm-up over frames: registered pooling systems are served in turn, and each Update
 * instantiates one object, dropping systems with nothing left to make.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_GlobalPoolingSystemHelper : Singleton<ZS_GlobalPoolingSystemHelper>
{
    protected void Update()
    {
        // The loop only repeats to skip exhausted systems; the break caps work at one object per
        // frame. With A needing 2 and B needing 1, frames go A, B, A.
        while (sPoolingSystems.Count > 0)
        {
            if (sIndex >= sPoolingSystems.Count)
            {
                sIndex = 0;
            }

            ZS_IPoolingSystem system = sPoolingSystems[sIndex];
            if (system.ToInstantiateCount <= 0)
            {
                sPoolingSystems.RemoveAt(sIndex);
                continue;
            }

            system.Instantiate(1);
            if (system.ToInstantiateCount <= 0)
            {
                sPoolingSystems.RemoveAt(sIndex);
            }
            else
            {
                ++sIndex;
            }

            break;
        }
    }

    public static void Add(ZS_IPoolingSystem poolingSystem)
    {
        if (Instance == null)
        {
            CreateNewInstance();
        }
        
        if (!sPoolingSystems.Contains(poolingSystem))
        {
            sPoolingSystems.Add(poolingSystem);
        }
    }

    static List<ZS_IPoolingSystem> sPoolingSystems = new List<ZS_IPoolingSystem>();
    static int sIndex = 0;
}
