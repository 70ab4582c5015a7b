/*
 * Builds the pooled creature prefabs for the game scene. Build adds one pool slot under the
 * _GameObjectManager child for each name in ItemObjects.Animals and one for the villager, each
 * pointing at a prefab made by Animal or Villager. Both prefabs start from Body, which gives them
 * the shared physics, sound, interaction and shadow parts, and then they get their tasks and
 * clips. GameObjectManager is added only after every slot is in place, because it fills the slots
 * as it wakes.
 */
using System.Linq;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The animals and villagers: their pools and prefabs.
    /// </summary>
    public static class AnimalObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            var pools = SceneKit.Child(root, "_GameObjectManager");
            // Each animal gets one pooled copy and the villager gets two.
            foreach (var name in ItemObjects.Animals) Pool(pools, Animal(name), 1);
            Pool(pools, Villager(), 2);
            pools.AddComponent<GameObjectManager>();
            // The project's collision matrix: the player walks through animals and villagers.
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Animal"));
        }

        /// <summary>
        /// A pool slot named as its prefab, which GameObjectManager fills when it wakes.
        /// </summary>
        static void Pool(GameObject pools, GameObject prefab, int count)
        {
            var slot = SceneKit.Add<GameObjectItem>(pools, prefab.name);
            slot.go = prefab;
            slot.count = count;
        }

        /// <summary>
        /// A blank creature on the Animal layer, its feet at its origin, with the clips it plays.
        /// </summary>
        static GameObject Body(string name, Vector3 size, params System.Type[] components)
        {
            // The four base components come first, then the caller's extras: Animation and Animal
            // for an animal, AnimationController and AiPerson for the villager.
            var go = SceneKit.Child(null, name, new[] {typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource), typeof(InteractAble)}.Concat(components).ToArray());
            go.layer = LayerMask.NameToLayer("Animal");
            // Frozen rotation keeps the rigidbody upright when it is pushed.
            go.rigidbody.freezeRotation = true;
            var box = go.GetComponent<BoxCollider>();
            box.size = size;
            // Raising the center by half the height puts the box's bottom at the origin: the
            // villager's 1.8 box gets center 0.9 and spans 0 to 1.8.
            box.center = new Vector3(0, size.y / 2, 0);
            SceneKit.Child(go, "Shadow");
            Engine.MakePrefab(go);
            return go;
        }

        static Animation Clips(GameObject go, params AnimationClip[] clips)
        {
            // For an animal this reuses the Animation that Body already added; the villager's
            // Model child has none, so it gets one here. Each clip is registered under its own
            // name, so a task can play it by that name.
            var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            foreach (var clip in clips) animation.AddClip(clip, clip.name);
            return animation;
        }

        static GameObject Animal(string name)
        {
            var go = Body(name, new Vector3(0.8f, 0.8f, 0.8f), typeof(Animation), typeof(Animal));
            var animal = go.GetComponent<Animal>();
            animal.Sound = SceneKit.Clip(name);
            animal.Shadow = go.transform.Find("Shadow").gameObject;
            // The idle mask covers both the Player and the Animal layers.
            animal.Idle = new Animal.IdleTask {Anim = SceneKit.Anim("idle"), Mask = LayerMask.GetMask("Player", "Animal")};
            animal.Walk = new Animal.WalkTask {Anim = SceneKit.Anim("walk"), Speed = 1.5f, JumpSpeed = 2, RotSpeed = 8};
            animal.Interact = new Animal.InteractTask {Anim = SceneKit.Anim("interact")};
            Clips(go, animal.Idle.Anim, animal.Walk.Anim, animal.Interact.Anim);
            return go;
        }

        static GameObject Villager()
        {
            var go = Body("Villager", new Vector3(0.6f, 1.8f, 0.6f), typeof(AnimationController), typeof(AiPerson));
            var person = go.GetComponent<AiPerson>();
            person.Sound = SceneKit.Clip("villager");
            person.Shadow = go.transform.Find("Shadow").gameObject;
            person.Idle = new AiPerson.IdleTask {Anim = SceneKit.Anim("idle"), Mask = LayerMask.GetMask("Player", "Animal")};
            person.Walk = new AiPerson.WalkTask {Anim = SceneKit.Anim("walk"), Speed = 1.5f, JumpSpeed = 2, RotSpeed = 8};
            person.Interact = new AiPerson.InteractTask {Anims = new[] {SceneKit.Anim("wave"), SceneKit.Anim("talk")}};
            var model = SceneKit.Child(go, "Model");
            // The clips go on the Model child rather than on the root: idle, walk, then the two
            // interact clips, four in all.
            Clips(model, new[] {person.Idle.Anim, person.Walk.Anim}.Concat(person.Interact.Anims).ToArray());
            person.body = Part(model, "Body");
            person.head = Part(model, "Head");
            person.leg = Part(model, "Leg");
            // Each part list holds a single blank 16×16 texture.
            person.bodys = new Texture[] {new Texture2D(16, 16)};
            person.heads = new Texture[] {new Texture2D(16, 16)};
            person.legs = new Texture[] {new Texture2D(16, 16)};
            return go;
        }

        static SkinnedMeshRenderer Part(GameObject model, string name)
        {
            var part = SceneKit.Add<SkinnedMeshRenderer>(model, name);
            // Each part gets its own Diffuse material instance, so setting one part's texture
            // leaves the others unchanged.
            part.material = new Material(Shader.Find("Diffuse"));
            return part;
        }
    }
}
