// Stand-in for Unity's 2D colliders: BoxCollider2D boxes and the trigger enter/exit step of each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Pair = System.ValueTuple<UnityEngine.BoxCollider2D, UnityEngine.BoxCollider2D>;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    static class Triggers
    {
        internal static HashSet<Pair> contacts = new HashSet<Pair>();

        internal static void Step()
        {
            // Any two enabled box colliders on different active objects count here, with no
            // trigger flag or Rigidbody2D needed as Unity requires, and Overlap treats boxes as
            // unrotated and centred on their transforms.
            List<BoxCollider2D> live = Player.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
            HashSet<Pair> now = new HashSet<Pair>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (live[i].gameObject != live[j].gameObject && Overlap(live[i], live[j]))
                    {
                        now.Add((live[i], live[j]));
                    }
                }
            }
            List<Pair> exit = contacts.Except(now).ToList(), enter = now.Except(contacts).ToList();
            contacts = now;
            foreach (Pair p in exit)
            {
                Tell(p, "OnTriggerExit2D");
            }
            foreach (Pair p in enter)
            {
                Tell(p, "OnTriggerEnter2D");
            }
        }

        static void Tell(Pair p, string message)
        {
            foreach ((BoxCollider2D self, BoxCollider2D other) in new[] { p, (p.Item2, p.Item1) })
            {
                if (self.gameObject.activeInHierarchy)
                {
                    foreach (Component c in self.gameObject.components.ToArray())
                    {
                        Player.Send(c, message, other);
                    }
                }
            }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 sa = a.transform.lossyScale, sb = b.transform.lossyScale;
            Vector3 d = a.transform.position - b.transform.position;
            return Math.Abs(d.x) * 2 < a.size.x * Math.Abs(sa.x) + b.size.x * Math.Abs(sb.x)
                && Math.Abs(d.y) * 2 < a.size.y * Math.Abs(sa.y) + b.size.y * Math.Abs(sb.y);
        }
    }
}
