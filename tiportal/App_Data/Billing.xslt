<?xml version="1.0" encoding="utf-8"?>
<!-- The billing log for the grid of Admin/Billing.aspx: each Row's child elements become its
     attributes, which is what an XmlDataSource row exposes to data binding. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/*">
    <Root>
      <xsl:for-each select="Row">
        <Row>
          <xsl:for-each select="*">
            <xsl:attribute name="{local-name()}"><xsl:value-of select="." /></xsl:attribute>
          </xsl:for-each>
        </Row>
      </xsl:for-each>
    </Root>
  </xsl:template>
</xsl:stylesheet>
