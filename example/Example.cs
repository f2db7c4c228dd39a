#!/usr/bin/env dotnet
#:project ../src/Oss.csproj
#:package Microsoft.Extensions.Logging.Console@10.0.0
using Microsoft.Extensions.Logging;
using Sysato.Oss;

using var loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
var client = new OssClientImpl(loggerFactory, "bucket", "https://oss.example.com", "key-id", "key-secret");
// Uploads the file named by the first argument, using that same path as the object key.
client.PutObject(args[0], File.ReadAllBytes(args[0]));
// The tests expect a null expiry to yield an unsigned link.
Console.WriteLine(client.GeneratePresignedUri(args[0], null));
// Signed link valid one hour.
Console.WriteLine(client.GeneratePresignedUri(args[0], DateTime.UtcNow.AddHours(1)));
