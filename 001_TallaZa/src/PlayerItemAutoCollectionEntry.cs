/*
 * Holds one persisted row of the player_item_auto_collection_entries table, linking a
 * PlayerItemAutoCollection to an Item with a per-section expectation and variance, a guaranteed
 * minimum quantity and an optional settled result. The public properties raise PropertyChanged
 * only when a value actually changes. The persistence layer reads and writes the backing fields
 * through the nested MappedFieldAccessorProvider named in the Table attribute. Item and
 * PlayerItemAutoCollection are looked up through an attached StreetContext, so Context must be set
 * before either is read.
 */
using System;
using System.ComponentModel;
using TallaZa.Data;
using TallaZa.Data.SQLite;

[Table("player_item_auto_collection_entries", OptIn = true, CheckCollationAttribute = false, CheckPrimaryKeyAttribute = true, CheckAutoIncrementAttribute = false, CheckIndexedAttribute = false, CheckNotNullAttribute = false, CheckMaxStringLengthAttribute = false, MappedFieldAccessorProviderType = typeof(PlayerItemAutoCollectionEntry.MappedFieldAccessorProvider))]
public class PlayerItemAutoCollectionEntry : INotifyPropertyChanged, IEntity, IIdAssignableEntity, IHasContext<StreetContext> {
   
   /// <summary>
   /// Null until a value is assigned through Id or the field setter delegate; the Id getter throws
   /// while it is null, and IdAssigned reports which state holds.
   /// </summary>
   [Column("id")]
   [PrimaryKey]
   protected int? _id;
   [Column("player_item_auto_collection_id")]
   protected int _playerItemAutoCollectionId;
   [Column("item_id")]
   protected int _itemId;
   [Column("expectation_per_section")]
   protected float _expectationPerSection;
   [Column("variance_per_section")]
   protected float _variancePerSection;
   [Column("guaranteed_minimum_quantity")]
   protected int _guaranteedMinimumQuantity;
   /// <summary>
   /// No constructor sets this, so a new entry starts with null until SettledResult is assigned.
   /// </summary>
   [Column("settled_result")]
   protected int? _settledResult;
   /// <summary>
   /// Carries no Column attribute, so it is not part of the row; it is set through Context and used
   /// only by the Item and PlayerItemAutoCollection lookups.
   /// </summary>
   StreetContext _streetContext;
   
   // Required by framework
   PlayerItemAutoCollectionEntry() {
   }
   
   /// <summary>
   /// Reads Id from both arguments, so a null argument throws NullReferenceException.
   /// GuaranteedMinimumQuantity stays 0, SettledResult and the id stay null, and no handler can be
   /// subscribed yet, so the setters raise nothing here.
   /// </summary>
   public PlayerItemAutoCollectionEntry(PlayerItemAutoCollection playerItemAutoCollection, Item canPopItem, float expectationPerSection, float variancePerSection) {
      PlayerItemAutoCollectionId = playerItemAutoCollection.Id;
      ItemId = canPopItem.Id;
      ExpectationPerSection = expectationPerSection;
      VariancePerSection = variancePerSection;
   }
   
   // INotifyPropertyChanged Members
   public event PropertyChangedEventHandler PropertyChanged;
   public StreetContext Context {
      get { return _streetContext; }
      set { _streetContext = value; }
   }
   
   /// <summary>
   /// Unlike the other setters, this one assigns without a change check and raises no
   /// PropertyChanged.
   /// </summary>
   public virtual int Id {
      get { 
         if (!_id.HasValue)
            throw new InvalidOperationException("Id not yet assigned."); 
         return _id.Value; 
      }
      set { _id = value; }
   }
   public bool IdAssigned { get { return _id.HasValue; } }
   
   
   /// <summary>
   /// Each setter raises PropertyChanged only on a real change: setting ItemId to 5 when it is
   /// already 5 raises nothing.
   /// </summary>
   public int PlayerItemAutoCollectionId {
      get { return _playerItemAutoCollectionId; }
      set {
         if (value != _playerItemAutoCollectionId) {
            _playerItemAutoCollectionId = value;
            OnPropertyChanged("PlayerItemAutoCollectionId");
         }
      }
   }
   
   public int ItemId {
      get { return _itemId; }
      set {
         if (value != _itemId) {
            _itemId = value;
            OnPropertyChanged("ItemId");
         }
      }
   }
   
   public float ExpectationPerSection {
      get { return _expectationPerSection; }
      set {
         if (value != _expectationPerSection) {
            _expectationPerSection = value;
            OnPropertyChanged("ExpectationPerSection");
         }
      }
   }
   
   /// <summary>
   /// Floats are compared exactly; because NaN never equals itself, assigning NaN raises the event
   /// on every set.
   /// </summary>
   public float VariancePerSection {
      get { return _variancePerSection; }
      set {
         if (value != _variancePerSection) {
            _variancePerSection = value;
            OnPropertyChanged("VariancePerSection");
         }
      }
   }
   
   public int GuaranteedMinimumQuantity {
      get { return _guaranteedMinimumQuantity; }
      set {
         if (value != _guaranteedMinimumQuantity) {
            _guaranteedMinimumQuantity = value;
            OnPropertyChanged("GuaranteedMinimumQuantity");
         }
      }
   }
   
   /// <summary>
   /// Lifted nullable comparison: null to null counts as unchanged, while null to 3 or 3 to null
   /// raises the event.
   /// </summary>
   public int? SettledResult {
      get { return _settledResult; }
      set {
         if (value != _settledResult) {
            _settledResult = value;
            OnPropertyChanged("SettledResult");
         }
      }
   }
   
   /// <summary>
   /// Resolves the item by ItemId on each read through Context.Items, throwing while no context is
   /// attached.
   /// </summary>
   public Item Item {
      get {
         if (Context == null)
            throw new InvalidOperationException("Context not yet attached.");
         return Context.Items.Get(this.ItemId);
      }
   }
   public PlayerItemAutoCollection PlayerItemAutoCollection {
      get {
         if (Context == null)
            throw new InvalidOperationException("Context not yet attached.");
         return Context.PlayerItemAutoCollections.Get(this.PlayerItemAutoCollectionId);
      }
   }

   // Utilities
   protected void OnPropertyChanged(string propName) {
      if (PropertyChanged != null)
         PropertyChanged(this, new PropertyChangedEventArgs(propName));
   }
   
   
   // Business code
      
   public override bool Equals(object obj) {
      // Equality covers all seven mapped fields and ignores the context; the exact type check
      // makes a subclass instance never equal, and two unsaved entries with null ids are equal
      // when their other fields match.
      if (obj == null) return false;
      if (object.ReferenceEquals(this, obj))
          return true;
      if (obj.GetType() != typeof(PlayerItemAutoCollectionEntry))
          return false;
      var toCompare = (PlayerItemAutoCollectionEntry) obj;
       return _id == toCompare._id && _playerItemAutoCollectionId == toCompare._playerItemAutoCollectionId && _itemId == toCompare._itemId && _expectationPerSection == toCompare._expectationPerSection && _variancePerSection == toCompare._variancePerSection && _guaranteedMinimumQuantity == toCompare._guaranteedMinimumQuantity && _settledResult == toCompare._settledResult;
   }

   public override int GetHashCode() {
      // XOR over the same seven fields Equals compares, so equal entries hash alike; a null
      // nullable hashes as 0.
      return _id.GetHashCode() ^ _playerItemAutoCollectionId.GetHashCode() ^ _itemId.GetHashCode() ^ _expectationPerSection.GetHashCode() ^ _variancePerSection.GetHashCode() ^ _guaranteedMinimumQuantity.GetHashCode() ^ _settledResult.GetHashCode();
   }

   public override string ToString() {
      return String.Format("[PlayerItemAutoCollectionEntry:  _id={0}, _playerItemAutoCollectionId={1}, _itemId={2}, _expectationPerSection={3}, _variancePerSection={4}, _guaranteedMinimumQuantity={5}, _settledResult={6}]", _id, _playerItemAutoCollectionId, _itemId, _expectationPerSection, _variancePerSection, _guaranteedMinimumQuantity, _settledResult);
   }
   
   /// <summary>
   /// Goes through the property setter, so an increment of 0 raises nothing; 2 incremented by 3
   /// gives 5 and raises one event.
   /// </summary>
   public void IncrementGuaranteedMinimumQuantity(int incrementCount) {
      GuaranteedMinimumQuantity += incrementCount;
   }


      /// <summary>
      /// Maps each field name to delegates that read or write the field directly. The case strings
      /// must match the field names exactly; any other name throws NotSupportedException, so
      /// renaming a field means renaming its case too.
      /// </summary>
      private class MappedFieldAccessorProvider : IMappedFieldAccessorProvider {

         public Func<object, object> GetGetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
               case "_id":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._id;
               case "_playerItemAutoCollectionId":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._playerItemAutoCollectionId;
               case "_itemId":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._itemId;
               case "_expectationPerSection":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._expectationPerSection;
               case "_variancePerSection":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._variancePerSection;
               case "_guaranteedMinimumQuantity":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._guaranteedMinimumQuantity;
               case "_settledResult":
                  return (obj) => ((PlayerItemAutoCollectionEntry)obj)._settledResult;
               default:
                  throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
         }
         
         /// <summary>
         /// Set delegates write fields without the property setters, so loading values raises no
         /// PropertyChanged.
         /// </summary>
         public Action<object, object> GetSetFunc(PropertyOrFieldInfo propOrFieldInfo) {
            switch (propOrFieldInfo.Name) {
               case "_id":
                  // Unboxing casts are strict: (int?) accepts a boxed int or null, (int) on null
                  // throws NullReferenceException, and (float) on a boxed double throws
                  // InvalidCastException.
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._id = (int?)val;
               case "_playerItemAutoCollectionId":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._playerItemAutoCollectionId = (int)val;
               case "_itemId":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._itemId = (int)val;
               case "_expectationPerSection":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._expectationPerSection = (float)val;
               case "_variancePerSection":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._variancePerSection = (float)val;
               case "_guaranteedMinimumQuantity":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._guaranteedMinimumQuantity = (int)val;
               case "_settledResult":
                  return (obj, val) => ((PlayerItemAutoCollectionEntry)obj)._settledResult = (int?)val;
               default:
                  throw new NotSupportedException("not supported field: " + propOrFieldInfo.Name);
            }
         }

      
      }


}
