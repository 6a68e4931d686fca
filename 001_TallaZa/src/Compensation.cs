/*
 * Plain data holder whose properties are tagged with column names; unlike Combo and Confiscation
 * it has no Context link and no derived members.
 */
using System;
using TallaZa.Data;

public class Compensation
{
    public Compensation()
    {
    }

    [Column("id")]
    public int Id { get; set; }

    [Column("title")]
    public string Title { get; set; }

    [Column("content")]
    public string Content { get; set; }

    [Column("image_path")]
    public string ImagePath { get; set; }

    #region Object linking fields

    [Column("item_id")]
    public int ItemId { get; set; }

    /// <summary>
    /// Typed as ProtectedInteger rather than int, unlike the other numeric columns.
    /// </summary>
    [Column("quantity")]
    public ProtectedInteger Quantity { get; set; }

    [Column("receipt_page_url")]
    public string ReceiptPageUrl { get; set; }
    #endregion
}
