using Welririx.Core;
using Xunit;

namespace Purchasing.Tests
{
	public class FrameworkRuleTests
	{
		[Fact]
		public void ASumKeepsTheWorseSeverityWithItsCodeAndNoDataFound()
		{
			Result sum = Result.Success + Result.NoDataFound(this) + new Result(this, 9013999, ResultSeverity.Error, "refused");
			Assert.False(sum.IsSuccess);
			Assert.Equal(9013999, sum.Code);
			Assert.True(sum.IsNoDataFound);
			Assert.True(Result.Success.IsSuccess);
			Assert.Equal(ResultSeverity.None, Result.Success.Severity);
			Assert.True((Result.Success + new Result(this, 1, ResultSeverity.Warning, "w")).IsSuccess);
			Assert.False((Result.Success + new Result(this, 8, ResultSeverity.Information, "leaf")).IsSuccess);
		}
	}
}
