/*
 * Keeps a pool of dialog character slots and drives it from messenger messages. Init subscribes
 * the handlers and fills the pool at once with one slot per gender, "M" and "F". An add message
 * reuses a slot before it creates one: first the slot that already holds that character, then an
 * unused placeholder of the same gender, then a dead slot of the same gender that is not
 * Important. A remove message kills the slot (sets its CharacterId to 0) unless it is Important,
 * and always deactivates it. Activate, focus and animation messages go to the slot whose
 * CharacterId matches.
 */
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;

using Cirrious.CrossCore;

using System.Collections.ObjectModel;

using LanteFen.Messages;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    public class DialogCharacterCollectionViewModel : 
		BaseViewModel
    {
        /// <summary>
        /// Each slot is a DialogCharacterViewModel. Slots are only reset, never removed, so a
        /// slot's Character survives a kill and can be revived.
        /// </summary>
        private ObservableCollection<DialogCharacterViewModel> _list = new ObservableCollection<DialogCharacterViewModel>();
        
        public DialogCharacterCollectionViewModel() : base()
        {
        }

        public ObservableCollection<DialogCharacterViewModel> List
        {
            get { return _list; }
            set { _list = value; RaisePropertyChanged(() => List); }
        }

        public void Init()
        {
			Mvx.TaggedTrace(this.GetType().Name, "Init");

            // The preload handler is called directly right after subscribing, so the pool is
            // filled without waiting for a PreloadCharactersMessage.
            Subscribe<CharacterAddMessage>(OnAddHighResCharacter);
            Subscribe<CharacterRemoveMessage>(OnRemoveHighResCharacter);
            Subscribe<CharacterPlayAnimationMessage>(OnCharacterPlayAnimation);
            Subscribe<PreloadCharactersMessage>(OnPreloadCharacters);
            OnPreloadCharacters(new PreloadCharactersMessage(this));

            Subscribe<CharacterActivateMessage>(OnCharacterActivate);
            Subscribe<CharacterFocusMessage>(OnCharacterFocus);

			Mvx.TaggedTrace(this.GetType().Name, "Init completed");
        }

        private void OnPreloadCharacters(PreloadCharactersMessage message)
        {
            // A later PreloadCharactersMessage throws away every slot, including live and
            // Important ones, before the placeholders are rebuilt.
            List.Clear();

            EvdaFen.Efa.Character.PreloadAll(null);

            // Placeholders go through the normal add path, so each gender starts with one slot
            // ready to be claimed by the second lookup below.
            var preload = new CharacterAddMessage(this);
            preload.Gender = "M";
            OnAddHighResCharacter(preload);

            preload = new CharacterAddMessage(this);
            preload.Gender = "F";
            OnAddHighResCharacter(preload);
        }

        private void OnAddHighResCharacter(CharacterAddMessage message)
        {
			Mvx.TaggedTrace(this.GetType().Name, "OnAddCharacter " + message.CharacterId);

            DialogCharacterViewModel character;
            // A message whose CharacterId is not positive skips all reuse and always appends a new
            // slot.
            if (message.CharacterId > 0)
            {
                // Matches on Character.CharacterId rather than the slot's CharacterId, so a killed
                // slot (id 0 but Character kept) is still found and can be revived instead of
                // reloaded.
                character = List.FirstOrDefault(x => x.Character != null && x.Character.CharacterId == message.CharacterId);
                if (character != null)
                {
                    if (character.IsAlive)
                    {
						Mvx.TaggedTrace(this.GetType().Name, "Reuse {0}", character.Name);
                    }
                    else {
						Mvx.TaggedTrace(this.GetType().Name, "Revive {0}", character.Name);
                        // Safe to call here because the match above guarantees Character is not
                        // null.
                        character.ReviveCharacter();
                    }
                    character.CharacterActivate(message.Active);
                    character.CharacterFocus(message.Focus);
                    return;
                }

                // 没找到就找preload
                character = List.FirstOrDefault(x => x.IsPreloaded && x.Gender == message.Gender);
                if (character != null)
                {
                    character.LoadCharacter(message.CharacterId);

					Mvx.TaggedTrace(this.GetType().Name, "New born {0}", character.Name);

                    character.CharacterActivate(message.Active);
                    character.CharacterFocus(message.Focus);
                    return;
                }

                // Recycles a dead, non-Important slot of the same gender and overwrites whatever
                // character it held before. Because of this, a killed character can lose its slot,
                // and a later add for it then falls through to another slot or a new one.
                character = List.FirstOrDefault(x => !x.Important && !x.IsAlive && x.Gender == message.Gender);
                if (character != null)
                {
                    // Captured before LoadCharacter replaces Character, so the trace shows both
                    // names. The id is used when there is no Character.
                    var oldName = character.Character == null ? character.CharacterId.ToString() : character.Name;

                    character.LoadCharacter(message.CharacterId);

					Mvx.TaggedTrace(this.GetType().Name, "Change from {0} to {1}", oldName, character.Name);

                    character.CharacterActivate(message.Active);
                    character.CharacterFocus(message.Focus);
                    return;
                }
            }

			// Reached when the id is not positive, or when no slot of that gender could be reused.
			Mvx.TaggedTrace(this.GetType().Name, "Create {0}", message.Gender);
            character = new DialogCharacterViewModel();
            character.Init(new DialogCharacterViewModel.Parameters { 
				CharacterId = message.CharacterId,
				Gender = message.Gender,
				Activate = message.Active,
				Focus = message.Focus
			});
            List.Add(character);

            
        }

        private void OnRemoveHighResCharacter(CharacterRemoveMessage message)
        {
			Mvx.TaggedTrace(this.GetType().Name, "OnRemoveCharacter " + message.CharacterId);

            // Looks up by the live CharacterId, so an id with no slot is ignored.
            DialogCharacterViewModel character = List.FirstOrDefault(x => x.CharacterId == message.CharacterId);
            if (character != null)
            {
                if (character.Important)
                {
					Mvx.TaggedTrace(this.GetType().Name, "Hide {0}", character.Name);
                }
                else
                {
					Mvx.TaggedTrace(this.GetType().Name, "Kill {0}", character.Name);
                    character.KillCharacter();
                }
                // An Important slot keeps its id. A later add for the same character takes the
                // reuse branch and only reactivates it.
                character.CharacterActivate(false);
            }
        }

        private void OnCharacterActivate(CharacterActivateMessage message)
        {
            // First throws InvalidOperationException when no slot has the id. This includes a
            // character that was just killed, because its id is now 0.
            var character = List.First(x => x.CharacterId == message.CharacterId);
            character.OnCharacterActivate(message);
        }

        private void OnCharacterFocus(CharacterFocusMessage message)
        {
            var character = List.First(x => x.CharacterId == message.CharacterId);
            character.OnCharacterFocus(message);
        }

        private void OnCharacterPlayAnimation(CharacterPlayAnimationMessage message)
        {
            var character = List.First(x => x.CharacterId == message.CharacterId);
            character.OnCharacterPlayAnimation(message);
        }
    }

    /// <summary>
    /// A single pool slot with three states: placeholder (CharacterId 0 and no Character), alive
    /// (CharacterId not 0), and dead (CharacterId 0 but Character kept from an earlier load).
    /// </summary>
    public class DialogCharacterViewModel : BaseViewModel
    {        
        public class Parameters
        {
            public string Gender { get; set; }
            public int CharacterId { get; set; }
            public bool Activate { get; set; }
            public bool Focus { get; set; }
        }

        /// <summary>
        /// 0 means the slot is not alive. IsAlive and IsPreloaded both derive from this value.
        /// </summary>
        private int _characterId = 0;
		private Character _character = null;
        private string _gender = null;
        private IEnumerable<Asset> _equippedList = new List<Asset>();

        private Animation[] _idleAnimation = null;
        private Animation[] _triggeredAnimation = null;
        private string _layerName = "AvatarUI";
        private string _cameraName = "AvatarCamera";

        private bool _activate = false;
        private bool _focus = false;

        /// <summary>
        /// Shown in traces until a character is loaded. Placeholder slots keep it.
        /// </summary>
        private string _name = "Preloaded";




        public DialogCharacterViewModel() : base ()
        {
        }

        public int CharacterId
        {
            get { return _characterId; }
            set
            {
                _characterId = value;
                RaisePropertyChanged(() => CharacterId);
            }
        }

		public Character Character
        {
			get { return _character; }
			set
            {
                _character = value;
                RaisePropertyChanged(() => Character);
            }
        }

        public string Gender
        {
            get { return _gender; }
            set
            {
                _gender = value;
                RaisePropertyChanged(() => Gender);
            }
        }
        
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public IEnumerable<Asset> EquippedList
        {
            get { return this._equippedList; }
            set
            {
                this._equippedList = value;
                RaisePropertyChanged(() => EquippedList);
            }
        }

        public Animation[] IdleAnimation
        {
            get { return _idleAnimation; }
            set {
                _idleAnimation = value;
                RaisePropertyChanged(() => IdleAnimation);
            }
        }

        public Animation[] TriggeredAnimation
        {
            get { return _triggeredAnimation; }
            set {
                _triggeredAnimation = value;
                RaisePropertyChanged(() => TriggeredAnimation);
            }
        }

        public bool Activate
        {
            get { return _activate; }
            set
            {
                _activate = value;
                RaisePropertyChanged(() => Activate);
            }
        }

        public bool Focus
        {
            get { return _focus; }
            set
            {
                _focus = value;
                RaisePropertyChanged(() => Focus);
            }
        }

        public string LayerName
        {
            get { return _layerName; }
            set
            {
                _layerName = value;
                RaisePropertyChanged(() => LayerName);
            }
        }

        public string CameraName
        {
            get { return _cameraName; }
            set
            {
                _cameraName = value;
                RaisePropertyChanged(() => CameraName);
            }
        }

        /// <summary>
        /// Checked by the pool. An Important slot is only hidden on remove and is never recycled
        /// for another character.
        /// </summary>
        public bool Important
        {
            get;
            set;
        }

        public void Init(Parameters parameters)
        {
            Gender = parameters.Gender;
            CharacterId = parameters.CharacterId;
			// A non-positive id leaves the slot as a placeholder, with no Character and the
			// default name.
			if (parameters.CharacterId > 0)
			{
	            Character = UserModel.GetCharacter(parameters.CharacterId);
				Name = Character.CharacterName;
	            EquippedList = UserModel.GetCharacterAssetList(parameters.CharacterId);
			}
            // Applied after loading, so the traces carry the loaded name.
            CharacterActivate(parameters.Activate);
            CharacterFocus(parameters.Focus);
        }

        public bool IsPreloaded
        {
            // True only for a slot that has never held a character. A killed slot keeps Character,
            // so it does not count as preloaded.
            get { return !IsAlive && Character == null; }
        }

        public bool IsAlive
        {
            get { return CharacterId != 0; }
        }

        public void LoadCharacter(int characterId)
        {
			// Setting the id first makes the slot alive before the character data is fetched. Name
			// and EquippedList are then refreshed from UserModel.
			CharacterId = characterId;
            Character = UserModel.GetCharacter(characterId);
			Name = Character.CharacterName;
            EquippedList = UserModel.GetCharacterAssetList(characterId);
        }

        public void ReviveCharacter()
        {
			// Restores the id from the kept Character, for example id 7, killed to 0, back to 7.
			// It requires Character to be non-null.
			CharacterId = Character.CharacterId;
        }

        public void KillCharacter()
        {
			// Only the id is cleared. Character, Name, EquippedList and animations stay, so a
			// revive needs no reload.
			CharacterId = 0;
        }


        public void OnCharacterActivate(CharacterActivateMessage message)
        {
            // The pool has already matched the id. This check also keeps the method correct when
            // it is called directly.
            if (message.CharacterId == CharacterId)
            {
                CharacterActivate(message.Active);
            }
        }


        public void CharacterActivate(bool active)
        {
            Mvx.TaggedTrace(this.GetType().Name, "{0}: CharacterActivate({1})", Name, active);

            Activate = active;
        }


        public void OnCharacterFocus(CharacterFocusMessage message)
        {
            if (message.CharacterId == CharacterId)
            {
                // Focus is set to true whatever the message carries.
                CharacterFocus(true);
            }
        }

        public void CharacterFocus(bool focus)
        {
            // Only turns focus on. A false value is ignored, so these methods never clear Focus
            // once it is set.
            if (focus)
            {
                Mvx.TaggedTrace(this.GetType().Name, "{0}: CharacterFocus", Name);

                Focus = true;
            }
        }

        public void OnCharacterPlayAnimation(CharacterPlayAnimationMessage message)
        {
            if (message.CharacterId == CharacterId)
            {
                CharacterPlayAnimation(message.FaceAnimationId, message.BodyAnimationId, message.IsTriggerAnimation);
            }
        }

        public void CharacterPlayAnimation(int faceAnimationId, int bodyAnimationId, bool isTriggerAnimation)
        {
            // An id of 0 means no animation for that channel and leaves a null entry instead of a
            // lookup.
            var faceAnimation = faceAnimationId == 0 ? null : UserModel.GetAnimation(faceAnimationId);
            var bodyAnimation = bodyAnimationId == 0 ? null : UserModel.GetAnimation(bodyAnimationId);
            Mvx.TaggedTrace(this.GetType().Name, "{0}: CharacterPlayAnimation({1}, {2})", Name,
                faceAnimation != null ? faceAnimation.AnimationId + ":" + faceAnimation.AnimationName : "Nothing",
                bodyAnimation != null ? bodyAnimation.AnimationId + ":" + bodyAnimation.AnimationName : "Nothing");

            // The array always has two entries, face first and body second. For example, (12, 0,
            // false) gives IdleAnimation = { animation 12, null } and leaves TriggeredAnimation
            // unchanged.
            if (isTriggerAnimation)
            {
                TriggeredAnimation = new Animation[] { faceAnimation, bodyAnimation };
            }
            else
            {
                IdleAnimation = new Animation[] { faceAnimation, bodyAnimation };
            }
        }
    }

}
