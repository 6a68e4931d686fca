/*
 * Declares attribute types that only carry data for a code generator: a summary text, markers for
 * entity field types and for classes to skip, and a base for relation attributes that records the
 * related entity type.
 */
using System;

namespace TallaZa.CodeGenerator
{
    /// <summary>
    /// Without an AttributeUsage it takes the defaults: any target, at most once per target, and
    /// inherited.
    /// </summary>
    public class CodeGenerator_SummaryAttribute : System.Attribute
    {
        public string Content { get; private set; }

        public CodeGenerator_SummaryAttribute(string summary)
        {
            Content = summary;
        }
    }

    /// <summary>
    /// 型に指定することにより、それをデータベースに保存されている型として扱う 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public class CodeGenerator_EntityFieldTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// クラスに指定することにより、コード自動生成の対象外とする
    /// </summary>
    public class ProtectFromCodeGeneratorAttribute : Attribute
    {       
    }

    /// <summary>
    /// Entityのリレーション構築に関するAttributeの基底。
    /// propertyがvirtualであることが望ましい。Entity、EntityContainerの区別無し。
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityClassGenerator_RelationAttribute : Attribute
    {
        /// <summary>
        /// リレーションの対象となるEntityの型。ほとんどのリレーションのトレースに必要。
        /// </summary>
        public Type TargetType { get; set; }

        /// <summary>
        /// Derived relation attributes pass their target type up through this constructor.
        /// </summary>
        public EntityClassGenerator_RelationAttribute(Type targetType)
        {
            TargetType = targetType;
        }
    }
}
