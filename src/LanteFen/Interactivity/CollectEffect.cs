using System;
using System.Collections;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.Threading;
using Holoville.HOTween;
using LanteFen.Messages;
using UnityEngine;

namespace LanteFen.Interactivity
{
	/// <summary>
	/// Splits an amount into several collect effects.
	/// </summary>
	public static class CollectEffect
	{
		private const int AmountPerEffect = 10;
		private const int MaxEffectCount = 5;

		/// <summary>
		/// Raises one request per share of the amount; the shares add up to the amount. A count of
		/// zero or less takes one share per ten, from one to five shares. With a delay, the shares
		/// follow each other on the main thread that far apart.
		/// </summary>
		public static void Multiple(int amount, Action<int> raiseRequest, float delay = 0.1f, int count = 0)
		{
			if (amount <= 0)
			{
				return;
			}

			if (count <= 0)
			{
				count = Mathf.Clamp(amount / AmountPerEffect, 1, MaxEffectCount);
			}
			count = Math.Min(count, amount);

			var shares = new int[count];
			for (int i = 0; i < count; i++)
			{
				// The remainder goes to the first shares, one each.
				shares[i] = amount / count + (i < amount % count ? 1 : 0);
			}

			if (delay <= 0f)
			{
				foreach (var share in shares)
				{
					raiseRequest(share);
				}
				return;
			}

			UIThreadDispatcher.Instance.EnqueueOnMainThread(RaiseOneByOne(shares, raiseRequest, delay));
		}

		private static IEnumerator RaiseOneByOne(int[] shares, Action<int> raiseRequest, float delay)
		{
			for (int i = 0; i < shares.Length; i++)
			{
				if (i > 0)
				{
					yield return new WaitForSeconds(delay);
				}
				raiseRequest(shares[i]);
			}
		}
	}

	/// <summary>
	/// What a view needs to play a collect effect: where it starts and ends and the prefabs it
	/// shows on the way, each with a callback to dress the created object.
	/// </summary>
	public class CollectEffectSettings<T>
	{
		public GameObject Source { get; set; }

		public GameObject Target { get; set; }

		/// <summary>
		/// The parent of the drop button; the effect objects go under the target's parent.
		/// </summary>
		public GameObject TargetContainer { get; set; }

		public GameObject EffectButtonPrefab { get; set; }

		public GameObject AfterEffectPrefab { get; set; }

		public GameObject TextAfterEffectPrefab { get; set; }

		public float TextPositionOffsetY { get; set; }

		public Action<GameObject, CollectEffect<T>> OnEffectButtonCreated { get; set; }

		public Action<GameObject, CollectEffect<T>> OnAfterEffectCreated { get; set; }

		public Action<GameObject, CollectEffect<T>> OnTextAfterEffectCreated { get; set; }

		/// <summary>
		/// A tutorial dialog to open once the drop button is dropped; empty for none.
		/// </summary>
		public string TutorialDialogName { get; set; }
	}

	/// <summary>
	/// A value earned with an effect: the view shows it flying to its counter, and the value is
	/// credited by OnAfterEffect only when the effect arrives. An item is taken into storage by
	/// OnCollectWithQuantity when its drop button is collected, and stays on the ground while it
	/// cannot be taken.
	/// </summary>
	public class CollectEffect<T>
	{
		private const float DropButtonLifetime = 3f;
		private const float FlyDuration = 0.5f;
		private const float TextEffectDuration = 1f;

		private bool _collected;

		public T Value { get; set; }

		public int Quantity { get; set; }

		public bool ShowRareEffect { get; set; }

		public Action<T> OnAfterEffect { get; set; }

		/// <summary>
		/// Called with the value, the quantity, whether the taking is forced and whether the player
		/// tapped the button; answers whether the value was taken.
		/// </summary>
		public Func<T, int, bool, bool, bool> OnCollectWithQuantity { get; set; }

		/// <summary>
		/// Drops a button at the source that the player taps to collect; it collects itself after
		/// a few seconds. Without a button prefab the value is collected at once.
		/// </summary>
		public void CreateDropButton(CollectEffectSettings<T> settings)
		{
			if (settings.EffectButtonPrefab == null)
			{
				Collect(settings, null, false);
				return;
			}

			var button = Create(settings.EffectButtonPrefab, settings.TargetContainer, settings.Source);
			if (settings.OnEffectButtonCreated != null)
			{
				settings.OnEffectButtonCreated(button, this);
			}

			if (!string.IsNullOrEmpty(settings.TutorialDialogName))
			{
				Mvx.Resolve<IMvxMessenger>().Publish(new TutorialDialogMessage(this) { TutorialDialogName = settings.TutorialDialogName });
			}

			UIEventListener.Get(button).onClick += go => Collect(settings, button, true);
			UIThreadDispatcher.Instance.EnqueueOnMainThread(CollectLater(settings, button));
		}

		private IEnumerator CollectLater(CollectEffectSettings<T> settings, GameObject button)
		{
			yield return new WaitForSeconds(DropButtonLifetime);
			Collect(settings, button, false);
		}

		/// <summary>
		/// The effect object flies from the source to the target, and then the value is credited.
		/// </summary>
		public void CreateAfterEffect(CollectEffectSettings<T> settings)
		{
			Fly(settings, settings.Source);
		}

		/// <summary>
		/// Gives the value away: the effect flies from the source (the storage) to the target.
		/// </summary>
		public void CreateGiveEffect(CollectEffectSettings<T> settings)
		{
			Fly(settings, settings.Source);
		}

		private void Collect(CollectEffectSettings<T> settings, GameObject button, bool manualClicked)
		{
			if (_collected)
			{
				return;
			}

			if (OnCollectWithQuantity != null && !OnCollectWithQuantity(Value, Quantity, false, manualClicked))
			{
				return;
			}
			_collected = true;

			Fly(settings, button ?? settings.Source);
			if (button != null)
			{
				UnityEngine.Object.Destroy(button);
			}
		}

		private void Fly(CollectEffectSettings<T> settings, GameObject from)
		{
			if (settings.AfterEffectPrefab == null || settings.Target == null)
			{
				Arrive(settings);
				return;
			}

			var parent = settings.Target.transform.parent != null ? settings.Target.transform.parent.gameObject : null;
			var effect = Create(settings.AfterEffectPrefab, parent, from);
			if (settings.OnAfterEffectCreated != null)
			{
				settings.OnAfterEffectCreated(effect, this);
			}

			HOTween.To(effect.transform, FlyDuration, new TweenParms().Prop("position", settings.Target.transform.position).OnComplete(data =>
			{
				UnityEngine.Object.Destroy(effect);
				Arrive(settings);
			}));
		}

		private void Arrive(CollectEffectSettings<T> settings)
		{
			if (settings.TextAfterEffectPrefab != null && settings.Target != null)
			{
				var text = Create(settings.TextAfterEffectPrefab, settings.Target.transform.parent != null ? settings.Target.transform.parent.gameObject : null, settings.Target);
				text.transform.localPosition += new Vector3(0f, settings.TextPositionOffsetY, 0f);
				if (settings.OnTextAfterEffectCreated != null)
				{
					settings.OnTextAfterEffectCreated(text, this);
				}
				UIThreadDispatcher.Instance.EnqueueOnMainThread(DestroyLater(text, TextEffectDuration));
			}

			if (OnAfterEffect != null)
			{
				OnAfterEffect(Value);
			}
		}

		private static IEnumerator DestroyLater(GameObject created, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			UnityEngine.Object.Destroy(created);
		}

		private static GameObject Create(GameObject prefab, GameObject parent, GameObject at)
		{
			var created = (GameObject)UnityEngine.Object.Instantiate(prefab);
			if (parent != null)
			{
				created.transform.parent = parent.transform;
				created.transform.localScale = prefab.transform.localScale;
			}
			if (at != null)
			{
				created.transform.position = at.transform.position;
			}
			created.SetActive(true);
			return created;
		}
	}
}
