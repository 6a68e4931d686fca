/*
 * Saves post queues and keyed post collections through SE9SaveManager and loads them back. A queue
 * is saved as a List and rebuilt as a Queue when loaded. When a load throws, the exception is
 * logged and an empty collection is returned instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class PostDataSerializer {

  public static void SerializeQueueToXml<T>(string path, Queue<T> queue) {
    SE9SaveManager saveManager = new SE9SaveManager();
    // The list is copied in dequeue order, so loading rebuilds the queue in that same order.
    saveManager.Save<List<T>>(new List<T>(queue), path);
  }

  public static Queue<T> DeserializeXmlToQueue<T>(string path) {

    Queue<T> queue = null;
    SE9SaveManager saveManager = new SE9SaveManager();

    try {
      queue = new Queue<T>(saveManager.Load<List<T>>(path, true));
    }
    catch(Exception exception) {
      Debug.LogException(exception);
    }
    // The queue is null only after a caught exception, including the one the Queue constructor
    // throws when Load returns null.
    if (queue == null) {
      queue = new Queue<T>();
    }
    return queue;
  }

  public static void SerializeUniquePostdataToXml<T>(string path, SerializableDictionary<string, T> uniquePostdata) {
    SE9SaveManager saveManager = new SE9SaveManager();
    saveManager.Save<SerializableDictionary<string, T>>(uniquePostdata, path);
  }

  public static SerializableDictionary<string, T> DeserializeXmlToUniquePostdataDictionary<T>(string path) {
    SE9SaveManager saveManager = new SE9SaveManager();

    try {
      return saveManager.Load<SerializableDictionary<string, T>>(path, true);
    }
    catch (Exception exception) {
      Debug.LogException(exception);
    }
    // Reached only when Load threw; a null returned by Load itself is passed through unchanged.
    return new SerializableDictionary<string, T>();
  }
}
