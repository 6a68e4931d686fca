/*
 * Fixes the generic post looper to PostDataInformation items for default use.
 */
using UnityEngine;
using BestHTTP;

public class PostLooper : PostLooper<PostDataInformation> {
  public PostLooper() : base() {}
}
