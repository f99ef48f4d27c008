/*
 * Binds a view-model file name one way to an NGUI UIAtlas, and the target name decides what the
 * name means. For "mainTexture", the name goes to a UITextureLoader whose callback loads the
 * textures into the atlas. For "data", the file is read at once, decoded to text and loaded as
 * sprite data. Dispose destroys the loader kept from texture loading.
 */
using System;
using System.Text;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using UnityEngine;
using EvdaFen.IO;
using EvdaFen.Loader;


namespace Cirrious.MvvmCross.Binding.EvdaFen.Target
{
	public class MvxUIAtlasChangeContentTargetBinding
		: MvxTargetBinding
	{
		private UITextureLoader _loader;
		private string _targetName;

		public MvxUIAtlasChangeContentTargetBinding(UIAtlas target, string targetName)
			: base(target)
		{
			// A null target is only traced; construction goes on and SetValue later returns
			// without acting.
			if (target == null)
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "Error - UIAtlas is null in MvxUIAtlasChangeContentTargetBinding");

			_targetName = targetName;
		}

		protected UIAtlas UIAtlas { get { return Target as UIAtlas; } }

		public override Type TargetType { get { return typeof(UIAtlas); } }

		public override MvxBindingMode DefaultMode { get { return MvxBindingMode.OneWay; } }

		// receiving data from ViewModel. 
		public override void SetValue (object value)
		{
			var atlas = UIAtlas;
			if (atlas == null)
				return;

			var filename = value as string;
			// Null, empty or non-string values leave the atlas unchanged.
			if (string.IsNullOrEmpty (filename))
				return;

			switch (_targetName) {
			case "mainTexture":
				if (filename.Length <= 0)
					break;

				Mvx.TaggedTrace (GetType ().Name, "{0} Binding SetValue", filename);
				// The loader is kept in a field so Dispose can destroy it; a later value
				// overwrites the reference.
				_loader = UITextureLoader.Get (atlas.gameObject);
				_loader.TextureListLoaded = delegate(Texture2D[] textures){
					NGUIAtlasHelper.LoadAtlasTextures(atlas, textures);
				};
				_loader.FileName = filename;
				break;
			case "data": 
				var req = new FileRequest ();
				req.Load (filename);
				// A failed load leaves the sprite data as it was and reports nothing.
				if (req.Loaded) {
					var data = Encoding.Default.GetString (req.Data);
					NGUIAtlasHelper.LoadSpriteData (atlas, data);
					atlas.MarkAsChanged ();
				}
				break;
			default:
				break;
			};
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing) {
				switch (_targetName) {
				case "mainTexture":
					if (_loader != null) {
						Mvx.TaggedTrace (GetType ().Name, "{0} Binding Dispose", _loader.FileName);
						UnityEngine.Object.Destroy (_loader);
						_loader = null;
					}
					break;
				default:
					break; 
				};
			}


			base.Dispose (isDisposing);
		}
	}
}
