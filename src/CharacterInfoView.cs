/*
 * Declares an empty MonoBehaviour that has no fields or behaviour.
 */
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using LanteFen.ViewModels;

public class CharacterInfoView : MonoBehaviour {
}
