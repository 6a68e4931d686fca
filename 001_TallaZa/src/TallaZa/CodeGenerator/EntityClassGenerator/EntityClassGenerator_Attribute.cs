/*
 * Declares the attributes a code generator reads to build entity classes and their context. They
 * mark entity classes, column fields and column properties, and register entity sets with their
 * owning context type and accessor names. They also declare lookup indexes keyed by a field and
 * four relation kinds built on a shared base: belongs-to, has-many, indirect has-many through a
 * connector, and has-one. The types hold settings only and perform no generation themselves.
 */
using System;

namespace TallaZa.CodeGenerator.EntityClassGenerator
{
    /// <summary>
    /// EntityのクラスとしてCodeGeneratorが認識する
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityClassGenerator_EntityAttribute : Attribute
    {
    }

    /// <summary>
    /// Entityのサブクラスがプロパティとして持つフィールドを記述する
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EntityClassGenerator_ColumnFieldAttribute : Attribute
    {
        /// <summary>
        /// プロパティの名前。
        /// 未指定の場合 m_ が除去された名前がデフォルトで使用される
        /// CodeGeneratorのEntityFieldValues.cs の EntityFieldValue.GeneratorOptions.Name で指定される名前は無視されるので、
        /// 原則、このプロパティ名とジェネレータで生成される名前を一致させること
        /// </summary>
        public string PropertyName { get; set; }
        
        /// <summary>
        /// Takes no arguments, so PropertyName can only be given as a named argument, for example
        /// [EntityClassGenerator_ColumnField(PropertyName = "Level")]; otherwise it stays null.
        /// </summary>
        public EntityClassGenerator_ColumnFieldAttribute()
        {
        }
    }

    /// <summary>
    /// Entityのサブクラスのcolumnフィールドからアクセスするpropertyを記述する
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_ColumnPropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// EntitySetのクラスとしてCodeGeneratorが認識し、Contextに対して情報を追加する。
    /// saveToDbフィールドでContextのGetTableMappingsメソッドに挿入するか決定する。
    /// ContextType、AccessorNameInContext とこの属性が付いているクラス名から自動生成される。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityClassGenerator_EntitySetAttribute : Attribute
    {
        /// <summary>
        /// EntitySetに含まれるEntityの型
        /// </summary>
        public Type EntityType { get; set; }
        /// <summary>
        /// EntitySetを所有するEntityの型
        /// </summary>
        public Type ContextType { get; set; }
        /// <summary>
        /// ContextType型のインスタンスから、EntitySetのインスタンスを参照するpropertyの名前
        /// </summary>
        public string AccessorNameInContext { get; set; }

        /// <summary>
        /// Filled from the trailing params argument of either constructor. When no types are listed
        /// it is an empty array, not null.
        /// </summary>
        public Type[] AttributeTypesOfProperty { get; set; }

        /// <summary>
        /// ContextType型のインスタンスから、Entityのインスタンスを参照するpropertyの名前
        /// 違う名前にしたい場合に指定。（AccessorNameInContext + "__Single" で生成されるのがデフォルト）
        /// </summary>
        public string SingleInstanceAccessorNameInContext { get; set; }

        /// <summary>
        /// Both constructors require this value, so every use of the attribute states it
        /// explicitly.
        /// </summary>
        public bool SaveToDb { get; set; }

        /// <summary>
        /// No constructor sets this; it stays false unless given as a named argument, such as
        /// SingleAccess = true.
        /// </summary>
        public bool SingleAccess { get; set; }

        /// <summary>
        /// This overload leaves SingleInstanceAccessorNameInContext null. The argument types pick
        /// the overload: a string right after the accessor name selects the other constructor, and
        /// a bool selects this one.
        /// </summary>
        public EntityClassGenerator_EntitySetAttribute(Type entityType, Type contextType, string propertyNameInContext, bool saveToDb, params Type[] attributeTypesOfProperty)
        {
            EntityType = entityType;
            ContextType = contextType;
            AccessorNameInContext = propertyNameInContext;
            SaveToDb = saveToDb;
            AttributeTypesOfProperty = attributeTypesOfProperty;
        }

        /// <summary>
        /// Same as the other constructor, but it also sets the single-instance accessor name, e.g.
        /// (typeof(E), typeof(C), "Items", "Item", true).
        /// </summary>
        public EntityClassGenerator_EntitySetAttribute(Type entityType, Type contextType, string propNameInContext, string singlePropNameInContext, bool saveToDb, params Type[] attributeTypesOfProperty)
        {
            EntityType = entityType;
            ContextType = contextType;
            AccessorNameInContext = propNameInContext;
            SingleInstanceAccessorNameInContext = singlePropNameInContext;
            SaveToDb = saveToDb;
            AttributeTypesOfProperty = attributeTypesOfProperty;
        }
    }

    /// <summary>
    /// EntityContainer内で、インデックスをフィールドから持つことを指示する
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EntityClassGenerator_LookupAttribute : Attribute
    {               
        /// <summary>
        /// キーとして使用するフィールドの名前。
        /// </summary>
        public string ForeignKeyName { get; set; }

        /// <summary>
        /// False unless passed to the constructor or set by name.
        /// </summary>
        public bool IgnoreNull { get; set; }

        /// <summary>
        /// The class allows multiple uses, so a container can declare one lookup per key field,
        /// each with its own IgnoreNull.
        /// </summary>
        public EntityClassGenerator_LookupAttribute(string foreignKeyName, bool ignoreNull = false)
        {                                                            
            ForeignKeyName = foreignKeyName;
            IgnoreNull = ignoreNull;
        }
    }


    /// <summary>
    /// Entityのリレーション構築に関するAttribute。
    /// propertyがvirtualであることが望ましい。
    /// 参照(targetType)側はEntityContainer型を揮ったEntity型
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_RelationBelongsToAttribute : EntityClassGenerator_RelationAttribute
    {
        /// <summary>
        /// 参照インジケータの名前
        /// </summary>
        public string ForeignKeyName { get; set; }

        /// <summary>
        /// The target type goes to the base attribute; the key name is stored here.
        /// </summary>
        public EntityClassGenerator_RelationBelongsToAttribute(Type targetType, string foreignKeyName)
            : base(targetType)
        {
            ForeignKeyName = foreignKeyName;
        }
    }

    /// <summary>
    /// Entityのリレーション構築に関するAttribute。
    /// propertyがvirtualであることが望ましい
    /// 被参照(targetType)側はEntity型
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_RelationHasManyAttribute : EntityClassGenerator_RelationAttribute
    {
        /// <summary>
        /// 未解決の間HasMany側が持つフィールドであるが、解決済みの間BelongsTo側が持つフィールドに変化する。
        /// </summary>
        public string ForeignKeyName { get; set; }

        /// <summary>
        /// Built the same way as BelongsTo; the two differ only in attribute type and in the
        /// documented meaning of the key.
        /// </summary>
        public EntityClassGenerator_RelationHasManyAttribute(Type targetType, string foreignKeyName)
            : base(targetType)
        {
            ForeignKeyName = foreignKeyName;
        }
    }

    /// <summary>
    /// Entityのリレーション構築に関するAttribute。
    /// propertyがvirtualであることが望ましい。Entity、EntityContainerの区別無し。
    /// 被参照(targetType)側はEntity型
    /// HasManyは特殊な場合を除いて使用されることは無く、相手側のキーに自分のキーが入っており、HasManyはこれが解決された時の効果となる。
    /// これが中間テーブルかつ相手側にキーが持てない場合に指定可能な属性。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_RelationHasManyIndirectlyAttribute : EntityClassGenerator_RelationAttribute
    {
        /// <summary>
        /// リレーションのコネクタ型。通常1対多のテーブルの1側が持つ。
        /// </summary>
        public Type ConnectorType { get; set; }

        /// <summary>
        /// ConnectorType側が午尾gフィールドを持つのに使用
        /// </summary>
        public string BackingFieldName { get; set; }

        /// <summary>
        /// コネクタのコンテナを指すキー（通常、ConnectorType側のキーであるが記述と都合上TargetType側に持っている）
        /// </summary>
        public string ForeignKeyNameToContainer { get; set; }

        /// <summary>
        /// コネクタのターゲットを指すキー。
        /// </summary>
        public string ForeignKeyNameToTarget { get; set; }

        /// <summary>
        /// Arguments come in the order connector, target, then the two keys, and targetType goes to
        /// the base. BackingFieldName has no constructor parameter and stays null unless set by
        /// name.
        /// </summary>
        public EntityClassGenerator_RelationHasManyIndirectlyAttribute(Type connectorType, Type targetType, string foreignKeyNameToContainer, string foreignKeyNameToTarget)
            : base(targetType)
        {
            ConnectorType = connectorType;
            ForeignKeyNameToContainer = foreignKeyNameToContainer;
            ForeignKeyNameToTarget = foreignKeyNameToTarget;
        }
    }

    /// <summary>
    /// Marks a property as a has-one relation. Like the other relation attributes, it applies only
    /// to properties and at most once per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_RelationHasOneAttribute : EntityClassGenerator_RelationAttribute
    {
        /// <summary>
        /// 参照の際に使用するキー
        /// </summary>
        public string ForeignKeyName { get; set; }

        /// <summary>
        /// 未解決の間、参照のターゲットが入るプロパティまたはフィールドの名前。
        /// </summary>
        public string TargetEntityPropertyName { get; set; }

        /// <summary>
        /// All three values are required. The key and the target member name are stored as given,
        /// without any check.
        /// </summary>
        public EntityClassGenerator_RelationHasOneAttribute(Type targetType, string foreignKeyName, string targetEntityPropertyName)
            : base(targetType)
        {
            ForeignKeyName = foreignKeyName;
            TargetEntityPropertyName = targetEntityPropertyName;
        }
    }
}
