/// <summary>
/// Stages of moving into, staying under and leaving crawl cover.
/// </summary>
public enum CrawlCoverStatus
{
	NotInCrawlCover,
	EnteringCrawlCover,
	InCrawlCover,
	ExitingCrawlCover,
}
