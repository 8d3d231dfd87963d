/*
 * Checks scene effect components one at a time, each in a bare Room scene. Each test fills
 * captured locals from inside its Load builder, steps fixed 0.05 s frames, and then asserts on
 * light intensities, positions, material values, animator flags and audio clips. Painted gives an
 * object a renderer with a named material, so values the effect writes into the material can be
 * read back.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each scene effect does what it says.
    /// </summary>
    public class EffectsTests : GameTest
    {
        /// <summary>
        /// The material is fetched under the object's name plus "Material", so each painted object
        /// has its own asset.
        /// </summary>
        private static Renderer Painted(GameObject inObject)
        {
            Renderer renderer = inObject.AddComponent<MeshRenderer>();
            renderer.material = Host.Asset<Material>(inObject.name + "Material");
            return renderer;
        }

        [Fact]
        public void LightsFlickerBetweenTheirIntensitiesUntilStopped()
        {
            // These locals stay null until Load runs the builder lambda, which assigns them.
            Light light = null;
            LightFlicker flicker = null;
            Flashlight flashlight = null;
            Light torch = null;
            AudioSource torchAudio = null;
            Load("Room", () =>
            {
                light = Make("Lamp").AddComponent<Light>();
                // The LightFlicker's field named flashlight is given the lamp's own Light, so the
                // lamp is the light that flickers.
                flicker = Add<LightFlicker>(light.gameObject, ("flashlight", light));
                torch = Make("Torch").AddComponent<Light>();
                torchAudio = Source("TorchAudio");
                flashlight = Add<Flashlight>(Make("Flashlight"), ("flashlightSFX", torchAudio), ("_Light", torch), ("_LightShaft", Make("Shaft")),
                    ("fadetoBlack", Make("Fade").AddComponent<GUITexture>()), ("_flickerClip", Clip("Flicker", 2f)), ("_offClip", Clip("Off")));
                // flickerOn is set inside the builder, so the torch flickers from the first frame.
                flashlight.flickerOn = true;
            });
            HashSet<float> seen = new HashSet<float>();
            HashSet<float> torchSeen = new HashSet<float>();
            int toggles = 0;
            int torchToggles = 0;
            // Sixty frames of 0.05 s give three seconds of flicker.
            for (int i = 0; i < 60; i++)
            {
                float last = light.intensity;
                float torchLast = torch.intensity;
                Host.Frame(FrameTime);
                seen.Add(light.intensity);
                torchSeen.Add(torch.intensity);
                // A toggle is counted whenever the intensity differs from the frame before. Exact
                // float comparison works here because only the two values 0.6 and 1 ever appear.
                toggles += last == light.intensity ? 0 : 1;
                torchToggles += torchLast == torch.intensity ? 0 : 1;
            }
            // The lamp and the torch each switch between exactly two intensities, 0.6 and 1, and
            // take no value in between.
            Assert.Equal(new HashSet<float> { 0.6f, 1f }, seen);
            Assert.Equal(new HashSet<float> { 0.6f, 1f }, torchSeen);
            // One toggle each 0.6 to 1 seconds: at most five in three.
            Assert.InRange(toggles, 2, 5);
            Assert.InRange(torchToggles, 2, 5);
            // While the torch flickers, its audio source holds the Flicker clip.
            Assert.Equal("Flicker", torchAudio.clip.name);

            // StopFlicker freezes the intensity where it is: two seconds later it has not changed,
            // and the component has disabled itself.
            flicker.StopFlicker();
            float stopped = light.intensity;
            Run(2f);
            Assert.Equal(stopped, light.intensity);
            Assert.False(flicker.enabled);

            // Turning the flashlight off also clears flickerOn, disables the light and plays the
            // Off clip. ACTUALLYON enables the light again at an intensity of exactly 1.
            flashlight.On = false;
            Assert.False(flashlight.flickerOn);
            Assert.False(torch.enabled);
            Assert.Equal("Off", torchAudio.clip.name);
            flashlight.ACTUALLYON();
            Assert.True(torch.enabled);
            Assert.Equal(1f, torch.intensity);
        }

        [Fact]
        public void MovingAndScrollingEffectsFollowTheClock()
        {
            Transform moving = null;
            Renderer scrolling = null;
            Renderer blinking = null;
            Transform looking = null;
            Load("Room", () =>
            {
                moving = Make("Ghost").transform;
                // From is at the origin and To is at z = 2. Traced by the checks below: z is about
                // 1 at 0.5 s, about 1 again at 1.5 s on the way back, and 0 at 2 s. That is one
                // second in each direction.
                Add<PingPongTransform>(moving.gameObject, ("_StartTransform", Make("From").transform), ("_EndTransform", Make("To", new Vector3(0, 0, 2)).transform));
                scrolling = Painted(Make("Water"));
                // With speedX at 0.5, the texture's x offset reaches about 1 after the two seconds
                // run below.
                Add<OffsetUVs>(scrolling.gameObject).speedX = 0.5f;
                blinking = Painted(Make("RedLight"));
                blinking.gameObject.AddComponent<InterrogationRoom_BlinkingRedLight>();
                looking = Make("Doll", new Vector3(1, 0, 0)).transform;
                // The doll at (1, 0, 0) looks at (1, 0, 5), which lies straight along +z, so its
                // forward becomes Vector3.forward. _LookAtHead is off.
                Add<LookAt>(looking.gameObject, ("_LookAtHead", false), ("_TransformToLookAt", Make("Target", new Vector3(1, 0, 5)).transform));
            });
            Run(0.5f);
            Assert.InRange(moving.position.z, 0.99f, 1.01f);
            Run(1f);
            Assert.InRange(moving.position.z, 0.99f, 1.01f);
            Run(0.5f);
            Assert.InRange(moving.position.z, -0.01f, 0.01f);
            Assert.InRange(scrolling.material.GetTextureOffset("_MainTex").x, 0.99f, 1.01f);
            // The blinking light writes an _Illum value, which is checked to lie between 0.2 and
            // 1.2.
            Assert.InRange(blinking.material.GetFloat("_Illum"), 0.2f, 1.2f);
            // Unity's Vector3 == compares approximately, so small float error in the rotation
            // still passes.
            Assert.True(Vector3.forward == looking.forward);
        }

        [Fact]
        public void FootPrintsFadeInGlowWhileClickedAndFadeOut()
        {
            FootPrints prints = null;
            GameObject glow = null;
            Load("Room", () =>
            {
                GameObject go = Make("FootPrints");
                Painted(go);
                glow = Make("FootPrintParticleStuff", Vector3.zero, go.transform);
                // The fade, slice and burn limits are set so that the asserts below can be checked
                // against maxAlpha 0.8 and minSlice 0.2.
                prints = Add<FootPrints>(go, ("maxAlpha", 0.8f), ("minSlice", 0.2f), ("maxSlice", 1f), ("fadeInSpeed", 2f), ("fadeOutSpeed", 0.5f), ("SliceSpeed", 2f), ("minBurn", 0.3f), ("maxBurn", 0.5f), ("IdleSpeed", 0.5f));
                // The slice amount starts at 1, so its fall toward minSlice during the idle second
                // can be seen.
                prints.GetComponent<Renderer>().material.SetFloat("_SliceAmount", 1f);
            });
            Material material = prints.GetComponent<Renderer>().material;
            Run(1f);
            // After one idle second the prints have faded in partway to maxAlpha, and the slice
            // has dropped to between 0.2 and 0.5.
            Assert.InRange(material.color.a, 0.5f, 0.8f);
            Assert.InRange(material.GetFloat("_SliceAmount"), 0.2f, 0.5f);
            Assert.False(glow.activeSelf);

            // In state 1, holding the mouse button shows the glow child. Releasing it hides the
            // glow on the next frame and leaves the alpha at maxAlpha.
            prints.state = 1;
            Host.MouseButton(0, true);
            Run(0.2f);
            Assert.True(glow.activeSelf);
            Host.MouseButton(0, false);
            Host.Frame(FrameTime);
            Assert.False(glow.activeSelf);
            Assert.Equal(0.8f, material.color.a);

            // In state 2 the prints fade out: after two seconds the alpha is between 0.2 and 0.4
            // and the slice is back above 0.8.
            prints.state = 2;
            Run(2f);
            Assert.InRange(material.color.a, 0.2f, 0.4f);
            Assert.True(material.GetFloat("_SliceAmount") > 0.8f);
        }

        [Fact]
        public void HandsIdleWithGesturesAndPressTheRecorderOnDemand()
        {
            Animator hands = null;
            // The chain adds an Animator and then HandAnimations to the same object, and returns
            // that Animator for the checks below.
            Load("Room", () => hands = Make("Hands").AddComponent<Animator>().gameObject.AddComponent<HandAnimations>().GetComponent<Animator>());
            Host.Frame(FrameTime);
            Assert.True(hands.GetBool("Closed"));
            Run(11f);
            // Within eleven seconds of idling, at least one of the idle gesture flags has been
            // set.
            Assert.True(hands.GetBool("Closed_Fiddle") || hands.GetBool("Closed_Bounce") || hands.GetBool("FlatOpen_HandTap")
                || hands.GetBool("FlatOpen_ThumbTap") || hands.GetBool("FlatOpen_Offer") || hands.GetBool("FlatOpen_Pinch"));
            Assert.False(hands.GetBool("FlatOpen_RecorderPress"));
            // The P key is pressed and never released; one frame later the recorder-press flag is
            // set.
            Host.Key(KeyCode.P, true);
            Host.Frame(FrameTime);
            Assert.True(hands.GetBool("FlatOpen_RecorderPress"));
        }

        [Fact]
        public void PropsOpenAndCloseAndPlayRandomSounds()
        {
            Animator animator = null;
            SimpleOpenCloseSelectable drawer = null;
            AudioSource drawerAudio = null;
            AudioSource propAudio = null;
            GameObject closedGlow = null;
            Load("Room", () =>
            {
                animator = Make("Drawer").AddComponent<Animator>();
                drawerAudio = Source("DrawerAudio");
                closedGlow = Make("ClosedGlow");
                drawer = Add<SimpleOpenCloseSelectable>(animator.gameObject, ("_Animator", animator), ("_AudioSource", drawerAudio),
                    ("_OpenSound", Clip("DrawerOpen")), ("_CloseSound", Clip("DrawerClose")), ("_ClosedHighlightGameObject", closedGlow), ("_OpenHighlightGameObject", Make("OpenGlow")));
                propAudio = Make("Clock").AddComponent<AudioSource>();
                // The delay range is 1 to 2 s, so nothing plays by 0.9 s and a creak is playing by
                // 2.1 s.
                Add<PropRandomSFX>(propAudio.gameObject, ("_SFXArray", new[] { Clip("Creak", 1f) }), ("_LowerRange", 1f), ("_UpperRange", 2f));
            });
            // Selecting the drawer while it is highlighted opens it with the open sound. After it
            // is unhighlighted the closed glow is off, and a second select closes it with the
            // close sound.
            drawer.OnHighlighted();
            drawer.OnSelected();
            Assert.True(animator.GetBool("Open"));
            Assert.Equal("DrawerOpen", drawerAudio.clip.name);
            drawer.OnUnHighlighted();
            Assert.False(closedGlow.activeSelf);
            drawer.OnSelected();
            Assert.False(animator.GetBool("Open"));
            Assert.Equal("DrawerClose", drawerAudio.clip.name);

            Run(0.9f);
            Assert.False(propAudio.isPlaying);
            Run(1.2f);
            Assert.True(propAudio.isPlaying);
            Assert.Equal("Creak", propAudio.clip.name);
        }
    }
}
