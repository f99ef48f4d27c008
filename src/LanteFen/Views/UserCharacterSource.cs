/*
 * Maps each item of a bound collection to one of three cell templates, chosen by the item's
 * view-model type. The constructor registers every template under its view class name, and
 * GetOrCreateCellFor later dequeues by that same name, so the two sets of strings must stay in
 * step.
 */
using System;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using LanteFen.ViewModels;
namespace LanteFen.Views { 
   public class UserCharacterSource : MvxCollectionViewSource {
      public UserCharacterSource(UICollectionView collectionView) : base(collectionView) { 
         collectionView.RegisterTemplateForCell("Views/Characters/GuestView", typeof(GuestView).Name);
         collectionView.RegisterTemplateForCell("Views/Characters/StaffView", typeof(StaffView).Name); 
         collectionView.RegisterTemplateForCell("Views/Characters/ImoCharacterView", typeof(ImoCharacterView).Name); 
      }

      /// <summary>
      /// Any other item type throws; a null item matches no branch and fails at item.GetType(), so
      /// items must be non-null.
      /// </summary>
      protected override UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item) { 
         var identifier = string.Empty; 
         if (item is GuestViewModel) {
            identifier = "GuestView"; 
         } else if (item is StaffViewModel) {
            identifier = "StaffView"; 
         } else if (item is ImoCharacterViewModel) {
            identifier = "ImoCharacterView"; 
         } else {
            throw new ArgumentException("Unknown UserStructure of Type " + item.GetType().Name); 
         } 
         
         return collectionView.DequeueReusableCell(identifier, indexPath); 
      } 
   } 
}
