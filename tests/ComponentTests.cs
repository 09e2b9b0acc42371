/*
 * Tests single components built outside a scene. Make adds a component to a new inactive object,
 * sets its fields by name through Example.Builders.Set, then activates the object, so start-up
 * code sees the filled values. Nested creates values of non-public nested types by reflection, and
 * some assertions read private fields the same way. Each test then steps frames and checks what
 * the component did to audio sources, renderers, animators, back buttons or the Spine animation
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brinonor.OilHunt2;
using DarkTonic.MasterAudio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityToolbag.Anim;
using Xunit;

namespace Tests
{
	public class ComponentTests : GameTest
	{
		/// <summary>Sets fields given as name, value pairs on a component or serialized value.</summary>
		static T Fill<T>(T target, params object[] fields)
		{
			// fields holds name and value pairs. An odd count reads past the end at fields[i + 1]
			// and throws.
			for (int i = 0; i < fields.Length; i += 2)
			{
				Example.Builders.Set(target, (string)fields[i], fields[i + 1]);
			}
			return target;
		}

		/// <summary>Adds the component to an inactive object, fills it, then activates it, as a scene load does.</summary>
		static T Make<T>(Transform parent, params object[] fields) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.SetParent(parent);
			// Inactive while being filled, so Awake and OnEnable don't run before the fields are
			// set; activating afterwards runs them with the filled values.
			go.SetActive(false);
			T component = Fill(go.AddComponent<T>(), fields);
			go.SetActive(true);
			return component;
		}

		/// <summary>A value of a serialized type nested out of the test's reach in T.</summary>
		static object Nested<T>(string type, params object[] fields)
		{
			// With only NonPublic, GetNestedType finds private or internal nested types. A public
			// one gives null, which CreateInstance rejects.
			return Fill(Activator.CreateInstance(typeof(T).GetNestedType(type, BindingFlags.NonPublic)), fields);
		}

		[Fact]
		public void AudioPlayerPoolsLoopsFadesAndHandsMasterAudioItsSound()
		{
			AudioPlayer.ClipData[] clips = new[] { new AudioPlayer.ClipData { clip = new AudioClip { length = 0.5f } } };
			AudioPlayer player = Make<AudioPlayer>(null, "clips", clips, "poolSize", 2);
			// The source plays on awake; Play(3) takes the other pooled one, and the third request finds none free.
			player.Play(3);
			player.Play();
			AudioSource[] sources = player.GetComponentsInChildren<AudioSource>();
			Assert.Equal(2, sources.Count(s => s.isPlaying));

			// With a 0.5 s clip, at the 60 frames per second the tests count with, 45 frames end
			// the single play while the one asked for 3 plays goes on. After 95 frames in all, the
			// 1.5 s those three take have passed and nothing plays.
			Frames(45);
			Assert.Equal(1, sources.Count(s => s.isPlaying));
			Frames(50);
			Assert.Equal(0, sources.Count(s => s.isPlaying));

			Fill(player, "fade", Nested<AudioPlayer>("FadeSettings", "fade", true, "time", 0.25f));
			player.Play(-1);
			Frames(40); // past the clip's end: it plays again
			player.Stop();
			// 8 frames fall within the 0.25 s fade, so the source is still playing, only quieter.
			Frames(8);
			Assert.True(sources[0].isPlaying && sources[0].volume < 1f);
			player.Stop(); // again while it fades: the volume still comes back
			// 18 frames after the first Stop the fade is over: the source has stopped and its
			// volume is reset to 1.
			Frames(10);
			Assert.True(!sources[0].isPlaying && sources[0].volume == 1f);

			// Solo with a looping source: the clip's end plays it again.
			AudioSource looping = new GameObject("Looping", typeof(AudioSource)).GetComponent<AudioSource>();
			looping.loop = true;
			Make<AudioPlayer>(null, "source", looping, "clips", clips, "mode", AudioPlayer.PlayMode.Solo).Play();
			Frames(45);
			Assert.True(looping.isPlaying);

			// Only masterAudioSound is set, and Play hands that name to MasterAudio, whose stub
			// records it in Played.
			Make<AudioPlayer>(null, "masterAudioSound", "Drill").Play();
			Assert.Equal(new[] { "Drill" }, MasterAudio.Played);
		}

		[Fact]
		public void MetaballEffectFeedsOneRendererPerLayerWhileEnabled()
		{
			// The array has to be typed as the nested MetaballLayer type, so that type is taken
			// from a throwaway instance.
			Array layers = Array.CreateInstance(Nested<MetaballEffect>("MetaballLayer").GetType(), 2);
			layers.SetValue(Nested<MetaballEffect>("MetaballLayer", "sortingLayer", 3), 0);
			layers.SetValue(Nested<MetaballEffect>("MetaballLayer", "sortingLayer", 5), 1);
			MetaballEffect effect = Make<MetaballEffect>(null, "shader", new Shader(), "layers", layers, "color", Color.white);
			Frames(1);

			// Reads the private layerRenders array, and each entry's renderer field, by
			// reflection.
			var renderers = ((object[])typeof(MetaballEffect).GetField("layerRenders", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(effect))
				.Select(lr => (MeshRenderer)lr.GetType().GetField("renderer").GetValue(lr)).ToArray();
			// The renderers follow the order of the layers, each taking its layer's sortingLayer.
			Assert.Equal(new[] { 3, 5 }, renderers.Select(r => r.sortingLayerID));
			Assert.Equal(new Vector3(-2.8125f, -5f, 0f), renderers[0].GetComponent<MeshFilter>().sharedMesh.vertices[0]);
			Assert.Equal(Color.white, renderers[1].material.GetColor("_Color"));
			Assert.Equal(0.5f, renderers[1].material.GetVector("_Settings").x);
			Assert.IsType<RenderTexture>(renderers[1].propertyBlock.GetTexture("_MainTex"));
			Frames(1);
			// After a second frame, each layer draws from its own render texture.
			Assert.NotSame(renderers[0].propertyBlock.GetTexture("_MainTex"), renderers[1].propertyBlock.GetTexture("_MainTex"));

			effect.enabled = false;
			// r == null uses Unity's equality for destroyed objects, which Assert.Null would not
			// see. Disabling the effect is expected to have destroyed every renderer.
			Assert.All(renderers, r => Assert.True(r == null));
		}

		[Fact]
		public void AnimatorDelayHoldsTheAnimatorOnItsUpdateModesClock()
		{
			// With timeScale at 0, only the animator in UnscaledTime mode sees its 0.5 s delay run
			// out. It is held at speed 0 after 2 frames and back at 1 after 32, while the scaled
			// animator stays at 0.
			Time.timeScale = 0f;
			Animator scaled = new GameObject("Scaled", typeof(Animator)).GetComponent<Animator>();
			Animator unscaled = new GameObject("Unscaled", typeof(Animator)).GetComponent<Animator>();
			unscaled.updateMode = AnimatorUpdateMode.UnscaledTime;
			foreach (Animator animator in new[] { scaled, unscaled })
			{
				animator.parameters["Delay"] = 0.5f;
				animator.states["Open"] = new StateMachineBehaviour[] { new AnimatorDelay() };
				animator.SetTrigger("Open");
			}

			Frames(2);
			Assert.Equal(0f, unscaled.speed);
			Frames(30);
			Assert.Equal(1f, unscaled.speed);
			Assert.Equal(0f, scaled.speed);
		}

		[Fact]
		public void EscapeRunsTheTopBackButtonOnly()
		{
			var runs = new List<string>();
			UIBackButton Back(string name)
			{
				var action = new UnityEvent();
				action.AddListener(() => runs.Add(name));
				UIBackButton back = Make<UIBackButton>(null, "action", action);
				back.gameObject.AddComponent<Button>().onClick.AddListener(() => runs.Add(name + " click"));
				return back;
			}
			Back("menu");
			UIBackButton popup = Back("popup");
			Frames(1);

			// The popup, made last, is the top back button, so Escape runs only its action and its
			// button's click. Once the popup is inactive, the next Escape goes to the menu.
			Input.PressKey(KeyCode.Escape);
			Frames(1);
			popup.gameObject.SetActive(false);
			Input.PressKey(KeyCode.Escape);
			Frames(1);
			Assert.Equal(new[] { "popup", "popup click", "menu", "menu click" }, runs);
		}

		[Fact]
		public void ButtonSfxPlaysTheClickSound()
		{
			Button button = Make<UIButtonSFX>(null).gameObject.AddComponent<Button>();
			Frames(1);

			// No sound is set on the component, yet the click plays "UI_Button".
			button.Click();
			Assert.Equal(new[] { "UI_Button" }, MasterAudio.Played);
		}

		[Fact]
		public void DeviceOffsetMovesByTheMatchingModel()
		{
			SystemInfo.deviceModel = "Pixel 2";
			RectTransform rect = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(0f, -40f);
			Fill(rect.gameObject.AddComponent<UIDeviceOffset>(), "offsetsAndroid", new[]
			{
				new UIDeviceOffset.DeviceOffsetAndroid { deviceName = "Other", offset = new Vector2(0f, 5f) },
				new UIDeviceOffset.DeviceOffsetAndroid { deviceName = "Pixel 2", offset = new Vector2(0f, -30f) }
			});
			Frames(1);

			// Only the entry whose deviceName matches the model applies: -40 plus the Pixel 2
			// offset of -30 gives -70, and the +5 of "Other" is ignored.
			Assert.Equal(new Vector2(0f, -70f), rect.anchoredPosition);
		}

		[Fact]
		public void FakeGraphicDrawsNothing()
		{
			Image image = new GameObject("Image", typeof(Image)).GetComponent<Image>();
			UIFakeGraphic fake = new GameObject("Fake", typeof(UIFakeGraphic)).GetComponent<UIFakeGraphic>();
			Frames(1);

			// The image builds one quad of 4 vertices; the fake graphic builds none.
			Assert.Equal(4, image.vertexCount);
			Assert.Equal(0, fake.vertexCount);
		}

		[Fact]
		public void PipeButtonAnimatesPressAttentionHideAndShow()
		{
			SkeletonGraphic graphic = Make<SkeletonGraphic>(new GameObject("Run").transform);
			UIPipeButton pipe = Fill(graphic.gameObject.AddComponent<UIPipeButton>(), "button", graphic.gameObject.AddComponent<Button>(), "graphic", graphic, "isShowing", true,
				"animShow", "show", "animHide", "hide", "animHidden", "hidden", "animIdle", "idle", "animPressed", "pressed", "animAttention", "attention");
			var played = new List<string>();
			graphic.AnimationState.Start += entry => played.Add(entry.Animation.Name);
			Frames(1);

			pipe.Button.Click();
			pipe.Attention = true;
			pipe.Show(false);
			Frames(15);
			Assert.False(pipe.gameObject.activeSelf);
			pipe.Show(true);
			Frames(61);
			// The animations play in call order. Idle comes at start; pressed and then idle come
			// from the click; attention comes from setting Attention; hide comes from Show(false),
			// which leaves the object inactive after 15 frames; show, then attention again, come
			// from Show(true).
			Assert.Equal(new[] { "idle", "pressed", "idle", "attention", "hide", "show", "attention" }, played);
		}
	}
}
