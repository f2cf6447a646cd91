/*
 * These tests run ExtractEmails against folders filled through TestMailbox helpers, then check the
 * rows it appends. They cover row contents and numbering, and how the search follows the flag, the
 * days and the ticked folders. They also cover the header, body, bounce and duplicate switches,
 * and holding or stopping a run partway through.
 */
using MailKit;
using ObsaTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using static ObsaTra.Tests.TestMailbox;

namespace ObsaTra.Tests;

public class ExtractEmailsTests
{
    /// <summary>
    /// A fixed UTC instant used as the delivery time; some messages shift it by whole days.
    /// </summary>
    static readonly DateTimeOffset Noon = new(2026, 3, 10, 12, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// Uses a token source that is never paused or cancelled and a callback that ignores progress;
    /// passing a list lets a test check rows appended after existing ones.
    /// </summary>
    static async Task<List<MessageRecords>> Extract(EmailAccounts account, List<MessageRecords> emailList = null)
    {
        emailList ??= new List<MessageRecords>();
        await Fun.ExtractEmails(account, emailList, new PauseOrCancelTokenSource().Token, (text, percent) => { });
        return emailList;
    }

    [Fact]
    public async Task RowsHoldTheTickedHeaderAddressesOfEachMessage()
    {
        string name = NewFolderName("Rows");
        var uids = await Fill(name,
            (Mail("alice@example.com", "bob@example.com", "Hello", "write to zed@example.com", "carol@example.com", "dave@example.com", "report.pdf", "notes.txt"), MessageFlags.None, Noon),
            (Mail("erin@example.com", "BOB@example.com", "Second"), MessageFlags.Seen, Noon));
        var account = Account(new Folders { Name = name, IsChecked = true });
        account.Bcc = false;
        account.FetchAttachment = true;
        // An existing row with MsgId 7 checks that new rows continue SrNo from the list and never
        // reuse its message id.
        var earlier = new MessageRecords { SrNo = 1, MsgId = 7, EmailId = "old@example.com" };

        var rows = await Extract(account, new List<MessageRecords> { earlier });

        // BOB in the second message is a case-insensitive duplicate of bob, so that message adds
        // only erin; dave is absent with Bcc off.
        Assert.Equal(new[] { "old@example.com", "alice@example.com", "bob@example.com", "carol@example.com", "erin@example.com" }, rows.Select(R => R.EmailId));
        // Each SrNo is the list count after adding, so the numbering follows on from the existing
        // row.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, rows.Select(R => R.SrNo));
        var first = rows.Skip(1).Take(3).ToList();
        // The first message's three rows share one id, and two messages plus the old row make
        // three distinct ids.
        Assert.Single(first.Select(R => R.MsgId).Distinct());
        Assert.Equal(3, rows.Select(R => R.MsgId).Distinct().Count());
        Assert.DoesNotContain(7, rows.Skip(1).Select(R => R.MsgId));
        Assert.All(rows.Skip(1), R => Assert.Equal(name, R.Folder));
        Assert.All(rows.Skip(1), R => Assert.Equal(account.User, R.Account));
        Assert.All(first, R => Assert.Equal(uids[0], R.UId));
        Assert.All(first, R => Assert.Equal("Hello", R.Subject));
        Assert.All(first, R => Assert.Contains("zed@example.com", R.Message));
        // The expected text is formatted the same way as the code, so the check holds in any local
        // time zone.
        Assert.Equal(Noon.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), first[0].ReceivedTime);
        Assert.Equal(2, first[0].AttachmentCount);
        Assert.Equal("report.pdf, notes.txt", first[0].AttachmentFile);
        Assert.Equal(new[] { 1, 2 }, first[0].Attachments.Select(A => A.Id));
        var second = rows[4];
        // The second message has no attachments, so its count is 0 and its file text is empty.
        Assert.Equal((uids[1], "Second", 0, ""), (second.UId, second.Subject, second.AttachmentCount, second.AttachmentFile));
    }

    [Fact]
    public async Task SearchTakesTheFlagTheDaysAndOnlyTickedFolders()
    {
        string ticked = NewFolderName("Search"), unticked = NewFolderName("Skip");
        await Fill(ticked,
            (Mail("a1@example.com", "me@example.com", "1"), MessageFlags.Seen, Noon.AddDays(-1)),
            (Mail("a2@example.com", "me@example.com", "2"), MessageFlags.None, Noon),
            (Mail("a3@example.com", "me@example.com", "3"), MessageFlags.Seen, Noon.AddDays(2)),
            (Mail("a4@example.com", "me@example.com", "4"), MessageFlags.None, Noon.AddDays(3)));
        await Fill(unticked, (Mail("b1@example.com", "me@example.com", "5"), MessageFlags.None, Noon));
        var account = Account(new Folders { Name = unticked, IsChecked = false }, new Folders { Name = ticked, IsChecked = true });
        account.To = account.Cc = account.Bcc = false;

        // Reduces each run to the first two characters of each address, e.g. "a1 a3"; each call
        // extracts into a fresh list.
        async Task<string> Senders() => string.Join(" ", (await Extract(account)).Select(R => R.EmailId[..2]));

        // The starting settings return all four messages, and b1 in the unticked folder never
        // appears.
        Assert.Equal("a1 a2 a3 a4", await Senders());
        account.Flag = "Seen";
        Assert.Equal("a1 a3", await Senders());
        account.Flag = "Unseen";
        Assert.Equal("a2 a4", await Senders());
        account.Flag = "All Mails";
        account.CustomDate = true;
        account.StartDate = Noon.Date;
        account.EndDate = Noon.Date.AddDays(2);
        // The range is the 10th through the 12th. It keeps a2 and a3 and drops a1 on the 9th and
        // a4 on the 13th, since the end bound is the 13th exclusive.
        Assert.Equal("a2 a3", await Senders());
    }

    [Fact]
    public async Task AddressSourcesBodyBouncesAndDuplicates()
    {
        string name = NewFolderName("Sources");
        await Fill(name,
            (Mail("sender@example.com", "r@example.com", "1", "ask body1@example.com or BODY2@example.org"), MessageFlags.None, Noon),
            (Mail("MAILER-DAEMON@example.com", "sender@example.com", "Undelivered", "delivery to lost@example.com failed"), MessageFlags.None, Noon),
            (Mail("Sender@example.com", "r@example.com", "3"), MessageFlags.None, Noon));
        var account = Account(new Folders { Name = name, IsChecked = true });
        account.To = account.Cc = account.Bcc = false;

        account.FetchHeader = false;
        account.Body = true;
        // Only the first message's text gives addresses, in their written case; the bounce's text
        // needs FetchBounced.
        Assert.Equal(new[] { "body1@example.com", "BODY2@example.org" }, (await Extract(account)).Select(R => R.EmailId));

        account.FetchHeader = true;
        account.Body = false;
        account.FetchBounced = true;
        // Message 1 gives sender and the bounce's text gives lost. Message 3's Sender@ is dropped
        // as a case-insensitive duplicate.
        Assert.Equal(new[] { "sender@example.com", "lost@example.com" }, (await Extract(account)).Select(R => R.EmailId));

        account.FetchDupes = true;
        // With FetchDupes, the duplicate keeps its own row and its own spelling.
        Assert.Equal(new[] { "sender@example.com", "lost@example.com", "Sender@example.com" }, (await Extract(account)).Select(R => R.EmailId));
    }

    [Fact]
    public async Task PauseHoldsTheWorkAndStopKeepsTheRowsFound()
    {
        string name = NewFolderName("Pause");
        await Fill(name,
            (Mail("p1@example.com", "me@example.com", "1"), MessageFlags.None, Noon),
            (Mail("p2@example.com", "me@example.com", "2"), MessageFlags.None, Noon),
            (Mail("p3@example.com", "me@example.com", "3"), MessageFlags.None, Noon));
        var account = Account(new Folders { Name = name, IsChecked = true });
        account.To = false;

        // Starts an extraction already paused and waits for the first progress report. The delay
        // gives an unheld run time to go on, so the work must still be running with exactly one
        // row.
        async Task<(Task work, List<MessageRecords> rows)> StartPaused(PauseOrCancelTokenSource source)
        {
            var rows = new List<MessageRecords>();
            var firstMessage = new TaskCompletionSource();
            // Pausing before the call makes the checkpoint after the first message hold the work.
            source.Pause();
            var work = Fun.ExtractEmails(account, rows, source.Token, (text, percent) => firstMessage.TrySetResult());
            // Progress is reported just before the checkpoint, so the first message's row exists
            // once this completes; the timeout turns a hang into a failure.
            await firstMessage.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await Task.Delay(200);
            Assert.False(work.IsCompleted);
            Assert.Single(rows);
            return (work, rows);
        }

        var resumed = new PauseOrCancelTokenSource();
        var (work, rows) = await StartPaused(resumed);
        // Resuming lets the remaining two messages through.
        resumed.Resume();
        await work.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(3, rows.Count);

        var stopped = new PauseOrCancelTokenSource();
        (work, rows) = await StartPaused(stopped);
        // Cancel and then Resume, the same order as the window's Stop, so the held checkpoint
        // wakes and sees the cancel.
        stopped.Cancel();
        stopped.Resume();
        // Any OperationCanceledException type passes, and the first message's row stays in the
        // list.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => work.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Equal("p1@example.com", Assert.Single(rows).EmailId);
    }
}
