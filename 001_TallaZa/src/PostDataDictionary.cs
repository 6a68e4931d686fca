/*
 * Holds post fields as a serializable string-to-string dictionary in which the first value stored
 * for a key is kept, and converts a plain Dictionary into this form implicitly.
 */
using System.Collections.Generic;
using UnityEngine;

public class PostDataDictionary {

  #region Constructors

  public PostDataDictionary() {
    DataList = new SerializableDictionary<string, string>();
  }

  #endregion Constructors

  #region Properties
  public SerializableDictionary<string, string> DataList { get; set; }
  #endregion Properties

  #region Methods

  public void Add(string key, string val) {
    // A duplicate key is ignored, so a later Add never overwrites the earlier value.
    if (!DataList.ContainsKey(key))
      DataList.Add(key, val);
  }

  public void Remove(string key) {
    DataList.Remove(key);
  }

  public string Get(string key) {
    return DataList[key];
  }


  public static implicit operator PostDataDictionary(Dictionary<string, string> dic) {
    // A null source converts to null rather than to an empty instance.
    if (dic == null) {
      return null;
    }
    var dictionary = new PostDataDictionary();
    foreach (var key in dic.Keys) {
      dictionary.Add(key, dic[key]);
    }
    return dictionary;
  }
  #endregion Methods
}
