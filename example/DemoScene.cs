using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    // The demo scene: the character-demo scripts, built in code as a scene file would hold them.
    public static class DemoScene
    {
        public static void Build()
        {
            // Every root is built inactive and activated at the end, as a scene load does, so
            // Awake sees the fields set here.
            // Characters: Swapper shows one at a time; each has an Animator for AnimatorController.
            GameObject characters = Root("Characters");
            GameObject[] bodies = new GameObject[3];
            Animator[] animators = new Animator[3];
            string[] names = { "Gulpie", "Dino", "Robot" };
            for (int i = 0; i < names.Length; i++)
            {
                bodies[i] = Child(characters, names[i]);
                bodies[i].AddComponent<SkinnedMeshRenderer>().material = new Material();
                animators[i] = bodies[i].AddComponent<Animator>();
                Label(bodies[i], names[i]);
            }
            Swapper swapper = characters.AddComponent<Swapper>();
            swapper.character = bodies;
            swapper.btn_tex = new Texture();

            // A prop that the SwapVisibility button shows and hides.
            GameObject ball = Root("Ball");
            ball.transform.position = new Vector3(2f, 0.5f, 0f);
            ball.AddComponent<MeshRenderer>().material = new Material();
            Label(ball, "Ball");

            // Orbit camera around the characters, with a box between them that the line to the
            // camera hits, so the camera is pulled in.
            GameObject target = Child(characters, "OrbitTarget");
            target.transform.localPosition = new Vector3(0f, 1f, 0f);
            GameObject cam = Root("OrbitCamera");
            cam.transform.position = new Vector3(0f, 1f, -5f);
            cam.AddComponent<Camera>();
            MouseOrbitImproved orbit = cam.AddComponent<MouseOrbitImproved>();
            orbit.target = target.transform;
            GameObject obstacle = Root("Obstacle");
            obstacle.transform.position = new Vector3(0f, 1f, -4f);
            obstacle.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.5f);

            // States: the StateManager enters MainMenu one frame after start-up; the example
            // class logs it and moves on to GameLobby 5 s later.
            GameObject states = Root("StateManager");
            states.AddComponent<StateManager>();
            GameObject example = Root("ExampleClassUsingStates");
            ExampleClassUsingStates usingStates = example.AddComponent<ExampleClassUsingStates>();
            usingStates.enterState = AppState.MainMenu;
            usingStates.exitState = AppState.GameLobby;
            usingStates.changeState = true;

            // UI: a button per AnimatorController setter, the sound toggle, the fading panel and
            // the state change button.
            GameObject canvas = Root("Canvas", true);
            canvas.AddComponent<Canvas>();
            Ixvavo.AnimatorController controller = canvas.AddComponent<Ixvavo.AnimatorController>();
            controller.animators = animators;
            MakeButton(canvas, "SetFloatButton", "Motion 0.5", () => controller.SetFloat("Motion,0.5"));
            MakeButton(canvas, "SetIntButton", "Level 2", () => controller.SetInt("Level,2"));
            MakeButton(canvas, "SetBoolButton", "Hello", () => controller.SetBool("Hello,true"));
            MakeButton(canvas, "SetTriggerButton", "Eat", () => controller.SetTrigger("Eat"));
            MakeButton(canvas, "SwapVisibilityButton", "Show/hide ball", () => controller.SwapVisibility(ball));

            GameObject toggleObject = Child(canvas, "SoundToggle", true);
            Toggle toggle = toggleObject.AddComponent<Toggle>();
            toggle.isOn = true;
            Image toggleImage = Child(toggleObject, "SoundToggleImage", true).AddComponent<Image>();
            ToggleSwitch toggleSwitch = toggleObject.AddComponent<ToggleSwitch>();
            toggleSwitch.myToggle = toggle;
            toggleSwitch.toggleImageComponent = toggleImage;
            toggleSwitch.toggleOn = new Sprite();
            toggleSwitch.toggleOn.name = "SoundOn";
            toggleSwitch.toggleOff = new Sprite();
            toggleSwitch.toggleOff.name = "SoundOff";
            toggleImage.sprite = toggleSwitch.toggleOn;
            toggle.onValueChanged.AddListener(toggleSwitch.changeToggler);
            Label(toggleObject, "Sound");

            GameObject panel = Child(canvas, "FadePanel", true);
            panel.AddComponent<CanvasGroup>();
            UIFadeCanvas fade = panel.AddComponent<UIFadeCanvas>();
            fade.transitionSpeed = 10f;
            fade.delayStart = 0.5f;
            Label(panel, "Faded panel");
            MakeButton(canvas, "FadeInButton", "Fade in", fade.FadeInCanvas);
            MakeButton(canvas, "FadeOutButton", "Fade out", fade.FadeOutCanvas);

            GameObject changeButton = MakeButton(canvas, "StateChangeButton", "To SkinStore", null);
            StateChange change = changeButton.AddComponent<StateChange>();
            change.gotoState = AppState.SkinStore;
            changeButton.GetComponent<Button>().onClick.AddListener(change.ChangeState);

            foreach (GameObject root in new[] { characters, ball, cam, obstacle, states, example, canvas })
                root.SetActive(true);
        }

        static GameObject Root(string name, bool ui = false)
        {
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static GameObject Child(GameObject parent, string name, bool ui = false)
        {
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        // A Text named after its object, so `show` lists it as "<parent>Label".
        static void Label(GameObject parent, string text)
        {
            Child(parent, parent.name + "Label", true).AddComponent<Text>().text = text;
        }

        static GameObject MakeButton(GameObject parent, string name, string text, UnityAction action)
        {
            GameObject go = Child(parent, name, true);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (action != null)
                button.onClick.AddListener(action);
            Label(go, text);
            return go;
        }
    }
}
