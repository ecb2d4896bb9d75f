/*
 * Hands out priority numbers per object type, cycling down through a fixed range. Each
 * GetLastPriority call returns the type's current last value and then decrements it, wrapping to
 * max when it would fall below min. Infantry instead draws from sub-ranges chosen by attack
 * radius. Awake builds both tables and sets the static link.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriorityGenerator : MonoBehaviour
{
    public static PriorityGenerator link;

    private Dictionary<ObjectType, Mix_max_last> GeneratePriority;
    private Dictionary<float, Mix_max_last> GeneratePriorityForinfantry;

    /// <summary>
    /// min and max bound the cycle, and last is the next value to hand out. Because this is a
    /// struct, a changed copy must be written back into its dictionary.
    /// </summary>
    private struct Mix_max_last
    {
        public int min;
        public int last;
        public int max;
    }

    void Awake()
    {
        link = this;

        GeneratePriority = new Dictionary<ObjectType, Mix_max_last>();
        GeneratePriority.Add(ObjectType.BARRACK, new Mix_max_last { min = 2, last = 2, max = 9 });
        GeneratePriority.Add(ObjectType.CASTLE, new Mix_max_last { min = 0, last = 1, max = 1 });
        GeneratePriority.Add(ObjectType.TOWER, new Mix_max_last { min = 2, last = 2, max = 9 });
        GeneratePriority.Add(ObjectType.INFANTRY, new Mix_max_last { min = 51, last = 79, max = 79 });
        GeneratePriority.Add(ObjectType.PANZER, new Mix_max_last { min = 10, last = 50, max = 50 });
        GeneratePriority.Add(ObjectType.NONE, new Mix_max_last { min = 80, last = 99, max = 99 });


        GeneratePriorityForinfantry = new Dictionary<float, Mix_max_last>();
        GeneratePriorityForinfantry.Add(21f, new Mix_max_last { min = 51, last = 61, max = 61 }); //меняем в зависимости от радиуса атаки
        GeneratePriorityForinfantry.Add(16f, new Mix_max_last { min = 62, last = 69, max = 69 });
        GeneratePriorityForinfantry.Add(0, new Mix_max_last { min = 70, last = 79, max = 79 });
    }


    public int GetLastPriority(ObjectType type, float radius)
    {
        int result = 0;

        // An unknown type falls back to the NONE range, 99 down to 80.
        if (!GeneratePriority.ContainsKey(type))
        {
            type = ObjectType.NONE;
        }

        if (type == ObjectType.INFANTRY)
        {
            Mix_max_last mx = GeneratePriority[type];
            float key = -1f;

            // Uses the first key in enumeration order that is not above radius. With the keys
            // enumerated in the order they were added, radius 18 picks 16, giving the range 69
            // down to 62. A negative radius matches no key, so the INFANTRY entry in
            // GeneratePriority is used and updated.
            foreach (var item in GeneratePriorityForinfantry.Keys)
            {
                if (item <= radius)
                {
                    GeneratePriorityForinfantry.TryGetValue(item, out mx);
                    key = item;
                    break;
                }
            }

            result = mx.last;

            // For example, TOWER starts at last 2 with min 2: the call returns 2, and 1 is below
            // min, so last wraps to 9, giving 9, 8, … 2 on later calls.
            mx.last = mx.last - 1 < mx.min ? mx.max : mx.last - 1;

            if (key == -1f)
            {
                GeneratePriority[type] = mx;
            }
            else
            {
                GeneratePriorityForinfantry[key] = mx;
            }
        }
        else
        {
            Mix_max_last mx = GeneratePriority[type];
            result = mx.last;
            mx.last = mx.last - 1 < mx.min ? mx.max : mx.last - 1;

            GeneratePriority[type] = mx;

        }
        return result;
    }
}
