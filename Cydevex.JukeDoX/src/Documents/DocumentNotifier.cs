/*
 * Turns load results into notifications. Each method builds a message from a fixed line that names
 * the file path, followed by the given detail text, and raises Notified with an Info or an Error
 * type. When nothing is subscribed, nothing happens.
 */
using System;
using System.Text;
using Cydevex.JukeDoX.WindowManaging;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// 文書関係の通知
  /// </summary>
  public class DocumentNotifier : IDocumentNotifier, INotificator
  {
    ////////////////////////////////////////////////////////////////
    // INotificator
    ///////////////////////////
    public event EventHandler<Notification> Notified;


    ////////////////////////////////////////////////////////////////
    // Event
    ///////////////////////////
    /// <summary>
    /// 文書の読み込みを通知する
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="info"></param>
    public void RaiseDocumentLoaded(string filePath, string info)
    {
      StringBuilder sb = new StringBuilder();
      // AppendLine puts the detail text on its own line after the path line; a null detail adds
      // nothing to the message.
      sb.AppendLine(string.Format("{0}の読み込みが完了しました。", filePath));
     
      sb.Append(info);
       
      this.Notified?.Invoke(this,new Notification(sb.ToString(),Notification.NotificationType.Info));

    }


    /// <summary>
    /// 文書の読み込みの失敗を通知する
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="error"></param>
    public void RaiseDocumentLoadFailed(string filePath  ,string error)
    {
      StringBuilder sb = new StringBuilder();

      sb.AppendLine(string.Format("{0}の読み込み中にエラーが発生しました。",filePath));

      sb.Append(error);

      this.Notified?.Invoke(this,new Notification(sb.ToString(),Notification.NotificationType.Error));
    }
  }
}
