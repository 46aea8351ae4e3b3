// Stand-in for Unity's UnityEngine.Renderer family (MeshRenderer, SkinnedMeshRenderer, TrailRenderer): holders of
// materials with Unity's rule that `material`/`materials` give this renderer its own copies on first access.
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public class Renderer : Component {
        // Which renderer made a material as its own copy; kept outside the fields so that Instantiate doesn't copy it.
        static readonly ConditionalWeakTable<Material, Renderer> owners = new ConditionalWeakTable<Material, Renderer>();

        Material[] slots = new Material[0];

        public Material sharedMaterial {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { if (slots.Length == 0) slots = new Material[1]; slots[0] = value; }
        }
        public Material[] sharedMaterials {
            get { return (Material[])slots.Clone(); }
            set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first material, copied for this renderer the first time (changes then touch this renderer only).
        public Material material {
            get { return slots.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials {
            get { for (int i = 0; i < slots.Length; i++) Own(i); return (Material[])slots.Clone(); }
            set { sharedMaterials = value; }
        }

        Material Own(int slot) {
            Material m = slots[slot];
            if (m == null) return null;
            if (owners.TryGetValue(m, out Renderer owner) && ReferenceEquals(owner, this)) return m;
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            owners.Add(copy, this);
            slots[slot] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }
}
