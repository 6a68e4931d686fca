/*
 * A lazily created singleton that runs PostLooper for LSAPIPostDataInformation items. Its
 * overrides load and save the posting queue and the unique-post map as two XML files, each save
 * writing the same file that its load reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class LSAPIPostLooper : PostLooper<LSAPIPostDataInformation> {

	// save file name for queue.
	private const string SAVE_FILE_NAME_FOR_QUEUE = @"lsapi_queue.xml";
	// save file name for unique post data.
	private const string SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA = @"lsapi_uniquePostdata.xml";

	/// <summary>
	/// Created on first read of Instance; the private constructor leaves Instance as the only way
	/// to get one.
	/// </summary>
	private static LSAPIPostLooper instance;

	private LSAPIPostLooper() {

	}

	public static LSAPIPostLooper Instance {
		get {
			if (instance == null) {
				instance = new LSAPIPostLooper();
			}
			return instance;
		}
	}

	protected override Queue<LSAPIPostDataInformation> GetLocalSavedPostingQueue() {
		return PostDataSerializer.DeserializeXmlToQueue<LSAPIPostDataInformation>(SAVE_FILE_NAME_FOR_QUEUE);
	}

	protected override void SavePostingQueueLocally() {
		// Writes the base class's current queue to the same file that GetLocalSavedPostingQueue
		// reads.
		PostDataSerializer.SerializeQueueToXml<LSAPIPostDataInformation>(SAVE_FILE_NAME_FOR_QUEUE, this.PostingQueueObject);
	}

	protected override SerializableDictionary<string, LSAPIPostDataInformation> GetLocalSavedUniquePostdataDictionary() {
		return PostDataSerializer.DeserializeXmlToUniquePostdataDictionary<LSAPIPostDataInformation>(SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA);
	}

	protected override void SaveUniquePostdataDictionary() {
		// Writes the unique-post map to the file that GetLocalSavedUniquePostdataDictionary reads.
		PostDataSerializer.SerializeUniquePostdataToXml<LSAPIPostDataInformation>(SAVE_FILE_NAME_FOR_UNIQUE_POSTDATA, this.UniquePostdataDictionary);
	}
}
