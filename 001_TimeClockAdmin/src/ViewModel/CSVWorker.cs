/*
 * Moves device users between a CSV file and a DeviceUserModelList, and writes attendance logs to
 * CSV. Import asks for a file, checks the header row against HEADER_USERS, then builds one
 * DeviceUserModel per record. It throws on the first record that fails to parse or validate. Both
 * Export methods refuse empty input, ask for a save path, build a CsvFile in memory and write it
 * in ASCII. Palm and fingerprint templates are packed into one CSV field each, joined with
 * SPLITER, so import and export must agree on that separator and on column order.
 */
using ElencySolutions.CsvHelper;
using Microsoft.Win32;
using Galderex.Devices.ZK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;


namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// Stateless helper: every member is static and each call asks for its own file (the user
    /// CSV through the dialog service the view model hands in).
    /// </summary>
    public static class CSVWorker
    {
        // Constants for import/export
        public const string HEADER_USERS = "User ID,Name,Access Level,Password,Card Number,Face,Palm,Fingerprints";
        public const string HEADER_ATT_LOG = "User ID,Timestamp,Registration Type,Verification Type,TA Code";
        /// <summary>
        /// Joins several templates inside one field; a template that contained this text would be
        /// cut apart by Split on import.
        /// </summary>
        public const string SPLITER = "%MX%MX%";

        /// <summary>
        /// Returns an empty list when the dialog is cancelled; any bad record throws, and users
        /// already read from the file are discarded.
        /// </summary>
        public static DeviceUserModelList Import(IDialogService dialogService)
        {
            DeviceUserModelList deviceUsers = new DeviceUserModelList();

            string fileName = dialogService.ShowOpenFileDialog($"CSV Files (*.csv)|*.csv|All files (*.*)|*.*");

            if (!string.IsNullOrEmpty(fileName))
            {
                // ASCII matches the encoding Export writes with, so a file exported here reads
                // back unchanged.
                using (CsvReader reader = new CsvReader(File.OpenRead(fileName), Encoding.ASCII))
                {
                    // Consumes the first line as the header, so the loop below only sees data
                    // rows.
                    ValidateHeader(reader);

                    while (reader.ReadNextRecord())
                    {
                        DeviceUserModel dum = new DeviceUserModel();

                        string id = reader.Fields[0];
                        dum.Name = reader.Fields[1].Trim();
                        int priv = 0;
                        // A non-numeric access level stops the whole import rather than skipping
                        // the row.
                        if (!int.TryParse(reader.Fields[2], out priv))
                        {
                            throw new ImportExportException("Invalid Access Level value");
                        }
                        string password = reader.Fields[3];
                        long? card = null;
                        // A blank, non-numeric or zero card becomes null, so the 0 that Export
                        // writes for "no card" reads back as no card.
                        if (long.TryParse(reader.Fields[4], out long cardLong) && cardLong != 0)
                        {
                            card = cardLong;
                        }
                        dum.DeviceUser.Face = reader.Fields[5];
                        // An empty palm field still yields a six-element array (all null), the
                        // same shape Export turns back into an empty field.
                        if (string.IsNullOrEmpty(reader.Fields[6]))
                        {
                            dum.DeviceUser.Palm = new string[6];
                        }
                        else
                        {
                            dum.DeviceUser.Palm = reader.Fields[6].Split(SPLITER);
                        }
                        dum.DeviceUser.Fingerprints = new List<ZKFingerprint>();
                        // Each segment becomes a valid Version10 fingerprint indexed by position,
                        // e.g. "A%MX%MX%B" gives Index 0 "A" and Index 1 "B"; an empty field still
                        // gives one entry with an empty template.
                        string[] fingerprints = reader.Fields[7].Split(SPLITER);
                        for (int i = 0; i < fingerprints.Length; i++)
                        {
                            dum.DeviceUser.Fingerprints.Add(new ZKFingerprint() { Index = i, Valid = true, Template = fingerprints[i], Version = ZKFingerprintVer.VER10 });
                        }

                        dum.ID = id;
                        dum.Password = password;
                        dum.CardNumber = card;
                        dum.Privilege = priv;

                        // Acceptance is decided by the model's own Validate; its messages come
                        // from DeviceUser.ValidationErrors and are shown under the row's user ID.
                        if (dum.Validate())
                        {
                            deviceUsers.Add(dum);
                        }
                        else
                        {
                            string message = $"Some values are incorrect." + Environment.NewLine +
                                                $"User ID: {id}{Environment.NewLine}" + string.Join(Environment.NewLine, dum.DeviceUser.ValidationErrors);
                            throw new Exception(message);
                        }
                    }
                }
            }

            return deviceUsers;
        }

        /// <summary>
        /// Marks the reader as having a header, reads one record so Fields holds the header cells,
        /// and rebuilds the first eight with commas for a case- and space-sensitive comparison. The
        /// returned value is the index of the last column.
        /// </summary>
        private static int ValidateHeader(CsvReader reader)
        {
            reader.HasHeaderRow = true;
            reader.ReadNextRecord(); // Always read one line
            if (!reader.FieldCount.HasValue)
            {
                throw new ImportExportException("Invalid header.");
            }
            int lastIndex = reader.FieldCount.Value - 1;
            // Rebuilding the text from eight fields means a file with fewer than eight columns
            // fails when the fields are indexed.
            string header = $"{reader.Fields[0]},{reader.Fields[1]},{reader.Fields[2]},{reader.Fields[3]},{reader.Fields[4]},{reader.Fields[5]},{reader.Fields[6]},{reader.Fields[7]}";
            if (header.Equals(HEADER_USERS) == false)
            {
                throw new ImportExportException("Invalid header.");
            }
            return lastIndex;
        }

        /// <summary>
        /// Throws before any dialog appears when the list is null or empty; cancelling the dialog
        /// writes nothing.
        /// </summary>
        public static void Export(DeviceUserModelList users, IDialogService dialogService)
        {
            if (users == null || users.Count == 0)
            {
                throw new ImportExportException("There are no users to export");
            }

            string fileName = dialogService.ShowSaveFileDialog(FileType.csv);

            if (!string.IsNullOrEmpty(fileName))
            {
                CsvFile file = new CsvFile();
                file.Headers.AddRange(HEADER_USERS.Split(','));
                foreach (var user in users)
                {
                    CsvRecord rec = new CsvRecord();
                    rec.Fields.Add(user.ID.ToString());
                    rec.Fields.Add(user.Name);
                    rec.Fields.Add(user.Privilege.ToString());
                    rec.Fields.Add(user.Password ?? "");
                    // A missing card is written as 0, which Import reads back as null.
                    rec.Fields.Add((user.CardNumber ?? 0).ToString());
                    rec.Fields.Add(user.DeviceUser.Face ?? "");
                    // A null palm array becomes an empty field; Import then rebuilds it as six
                    // empty entries.
                    if (user.DeviceUser.Palm != null)
                    {
                        rec.Fields.Add(string.Join(SPLITER, user.DeviceUser.Palm));
                    }
                    else
                    {
                        rec.Fields.Add("");
                    }
                    // Templates are joined with SPLITER between them and none after the last, e.g.
                    // two templates "A" and "B" give "A%MX%MX%B".
                    // Each template is written at its finger's position (an empty one for a finger
                    // with none), since Import takes the position as the Index; validity and
                    // version are not written, and Import sets them again.
                    string fingers = "";
                    int slots = user.DeviceUser.Fingerprints.Select(f => f.Index + 1).DefaultIfEmpty(0).Max();
                    for (int i = 0; i < slots; i++)
                    {
                        fingers += user.DeviceUser.Fingerprints.FirstOrDefault(f => f.Index == i)?.Template;
                        if (i < slots - 1)
                        {
                            fingers += SPLITER;
                        }
                    }
                    rec.Fields.Add(fingers);
                    file.Records.Add(rec);
                }

                using (CsvWriter writer = new CsvWriter())
                {
                    writer.WriteCsv(file, File.Create(fileName), Encoding.ASCII);
                }
            }
        }

        /// <summary>
        /// Same flow as the user export: refuse empty input, ask for a path, write one row per log.
        /// </summary>
        public static void Export(List<ZKAttendanceLog> logs)
        {
            if (logs == null || logs.Count == 0)
            {
                throw new ImportExportException("There are no logs to export");
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog { DefaultExt = "csv", Filter = $"CSV Files (*.csv)|*.csv|All files (*.*)|*.*", FilterIndex = 1 };

            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                CsvFile file = new CsvFile();
                file.Headers.AddRange(HEADER_ATT_LOG.Split(','));
                foreach (var log in logs)
                {
                    CsvRecord rec = new CsvRecord();
                    rec.Fields.Add(log.UserID.ToString());
                    // Timestamp is written as date and time digits separated by one space, with a
                    // 24-hour clock.
                    rec.Fields.Add(log.RegistrationTime.ToString("yyyyMMdd HHmmss"));
                    rec.Fields.Add(log.RegistrationType.ToString());
                    rec.Fields.Add(log.VerificationType.ToString());
                    rec.Fields.Add(log.JobCode.ToString());
                    file.Records.Add(rec);
                }

                using (CsvWriter writer = new CsvWriter())
                {
                    writer.WriteCsv(file, saveFileDialog.OpenFile(), Encoding.ASCII);
                }
            }
        }
    }
}
