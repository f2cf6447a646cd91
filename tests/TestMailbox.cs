using MailKit;
using MailKit.Net.Imap;
using MimeKit;
using ObsaTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObsaTra.Tests;

/// <summary>
/// The IMAP server that tests/imap-server.sh starts, and messages put into folders of a test's own.
/// </summary>
static class TestMailbox
{
    static int Port => int.Parse(Environment.GetEnvironmentVariable("IMAP_PORT") ?? "10143");
    static string User => Environment.GetEnvironmentVariable("IMAP_USER");
    static string Password => Environment.GetEnvironmentVariable("IMAP_PASSWORD");

    /// <summary>
    /// An account on the test server reading From, To, Cc and Bcc of all mails in the folders.
    /// </summary>
    public static EmailAccounts Account(params Folders[] folders) => new()
    {
        Server = "127.0.0.1",
        Port = Port,
        Ssl = false,
        User = User,
        Password = Password,
        Flag = "All Mails",
        FetchHeader = true,
        From = true,
        To = true,
        Cc = true,
        Bcc = true,
        Folders = folders.ToList(),
    };

    public static string NewFolderName(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    public static MimeMessage Mail(string from, string to, string subject, string text = "", string cc = null, string bcc = null, params string[] attachmentNames)
    {
        var message = new MimeMessage { Subject = subject };
        message.From.Add(MailboxAddress.Parse(from));
        message.To.Add(MailboxAddress.Parse(to));
        if (cc is not null) message.Cc.Add(MailboxAddress.Parse(cc));
        if (bcc is not null) message.Bcc.Add(MailboxAddress.Parse(bcc));
        var body = new BodyBuilder { TextBody = text };
        foreach (string name in attachmentNames)
            body.Attachments.Add(name, new byte[] { 1, 2, 3 });
        message.Body = body.ToMessageBody();
        return message;
    }

    /// <summary>
    /// Creates the folder and appends the messages, returning their UIDs in order.
    /// </summary>
    public static async Task<List<UniqueId>> Fill(string folderName, params (MimeMessage message, MessageFlags flags, DateTimeOffset date)[] messages)
    {
        using var client = new ImapClient();
        await client.ConnectAsync("127.0.0.1", Port, false);
        await client.AuthenticateAsync(User, Password);
        var folder = await client.GetFolder(client.PersonalNamespaces[0]).CreateAsync(folderName, true);
        var uids = new List<UniqueId>();
        foreach (var (message, flags, date) in messages)
            uids.Add((await folder.AppendAsync(new AppendRequest(message, flags, date))).Value);
        await client.DisconnectAsync(true);
        return uids;
    }
}
