/*
 * Checks how CommandLineParser fills a CommandLine from an argument array. Switches are found by
 * short or long name, with a '-', '--' or '/' prefix, and their values are taken either inline
 * after '=' or from the next token. It also checks what the parser puts in Misused, NotRecognized
 * and UsageInfo.
 */
using System.Linq;
using Siemens.Automation.Setup.Inventory.Worker;
using Xunit;

namespace InventoryWorker.Tests
{
    public class CommandLineParserTests
    {
        /// <summary>
        /// Each row gives the log value a different way: as the token after -l, after the uppercase
        /// /LOG (so long names match regardless of case), or inline after '=' on --log and on -l.
        /// </summary>
        [Theory]
        [InlineData("-l", "x.log")]
        [InlineData("/LOG", "x.log")]
        [InlineData("--log=x.log")]
        [InlineData("-l=x.log")]
        public void Value_ByShortOrLongNameWithEitherPrefixInlinedOrNext(params string[] args)
        {
            CommandLineParser parser = new CommandLineParser();
            Assert.Equal("x.log", parser.Parse<CommandLine>(args).LogFile);
            Assert.Empty(parser.Misused);
            Assert.Empty(parser.NotRecognized);
        }

        [Fact]
        public void BoolSwitch_IsSetByItsPresenceAndIgnoresAnInlinedValue()
        {
            // /rec=false still sets Recursive, because a bool switch takes its presence and not
            // its value. Quiet stays false since -q is absent.
            CommandLine cmd = new CommandLineParser().Parse<CommandLine>(new[] { "-l", "x", "/rec=false" });
            Assert.True(cmd.Recursive);
            Assert.False(cmd.Quiet);
        }

        /// <summary>
        /// Both rows leave -l without a value, once by leaving it out and once by putting it last.
        /// Each time, l is the only switch reported as misused.
        /// </summary>
        [Theory]
        [InlineData("-q")]
        [InlineData("-q", "-l")]
        public void RequiredSwitchMissingOrWithoutValue_IsMisused(params string[] args)
        {
            CommandLineParser parser = new CommandLineParser();
            Assert.Null(parser.Parse<CommandLine>(args).LogFile);
            Assert.Equal("l", parser.Misused.Single().ShortName);
        }

        [Fact]
        public void UnknownTokens_AreNotRecognized()
        {
            CommandLineParser parser = new CommandLineParser();
            // -l takes x as its value, so the stray token extra and the unknown switch -zz are
            // both kept, in order, in NotRecognized.
            parser.Parse<CommandLine>(new[] { "-l", "x", "extra", "-zz" });
            Assert.Equal(new[] { "extra", "-zz" }, parser.NotRecognized);
        }

        [Fact]
        public void UsageInfo_HasALineForEverySwitch()
        {
            CommandLineParser parser = new CommandLineParser();
            parser.Parse<CommandLine>(new[] { "-q" });
            Assert.Contains("-l <argument> or /log <argument>: REQUIRED! Log file path", parser.UsageInfo);
            Assert.Contains("-q or /quiet: Unattended execution (without confirmation)", parser.UsageInfo);
            // Six usage lines begin with '-', one for each CommandLine switch, so adding a switch
            // changes this count.
            Assert.Equal(6, parser.UsageInfo.Split('\n').Count(line => line.StartsWith("-")));
        }
    }
}
